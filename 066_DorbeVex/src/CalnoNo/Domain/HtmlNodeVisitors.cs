using CalnoNo.Domain;

namespace CalnoNo.Domain
{
}
