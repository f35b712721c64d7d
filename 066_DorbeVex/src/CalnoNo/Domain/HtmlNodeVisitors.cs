using CalnoNo.Domain;
using Common;

namespace CalnoNo.Domain
{
}
