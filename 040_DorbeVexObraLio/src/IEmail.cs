/*
 * Declares an email that has a settable subject and a body returned by a method.
 */
namespace DorbeVex.ObraLio
{
    public interface IEmail
    {
        string Subject { get; set; }

        string Body();

    }
}
