using Jalderia.Base;

namespace Jalderia.Common
{
}
