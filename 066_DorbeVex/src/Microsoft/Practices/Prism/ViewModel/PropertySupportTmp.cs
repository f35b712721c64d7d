/*
 * Gets the name of an instance property from a lambda such as () => Name, throwing when the lambda
 * body is anything else.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Microsoft.Practices.Prism.ViewModel
{
    public static class PropertySupportTmp
    {
        public static string ExtractPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }

            // Only the outermost member is used, so () => Name.Length yields "Length".
            var memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException("propertyExpression should represent access to a member", "propertyExpression");
            }

            var property = memberExpression.Member as PropertyInfo;
            if (property == null)
            {
                throw new ArgumentException("propertyExpression should represent access to a property", "propertyExpression");
            }

            // Passing true also finds non-public getters, so properties with private getters are
            // accepted.
            var getMethod = property.GetGetMethod(true);
            // Static properties are rejected, since change notifications here apply to instance
            // properties.
            if (getMethod.IsStatic)
            {
                throw new ArgumentException("propertyExpression should represent access to a instance property", "propertyExpression");
            }

            return memberExpression.Member.Name;
        }
    }
}
