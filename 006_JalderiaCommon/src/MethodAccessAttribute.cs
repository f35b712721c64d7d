namespace Jalderia.Common
{
}
