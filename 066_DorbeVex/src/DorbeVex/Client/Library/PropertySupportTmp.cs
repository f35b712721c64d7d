using System;
using System.Linq.Expressions;
using System.Reflection;

namespace DorbeVex.Client.Library
{
    public static class PropertySupportTmp
    {
        /// <summary>
        /// Returns the name of an instance property referenced by a lambda such as () =&gt; Foo,
        /// for change notifications; throws ArgumentException for fields, methods or static
        /// properties.
        /// </summary>
        public static string ExtractPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException(@"propertyExpression");
            }
            var body = propertyExpression.Body as MemberExpression;
            if (body == null)
            {
                throw new ArgumentException(@"必须访问一个属性", @"propertyExpression");
            }
            var propertyInfo = body.Member as PropertyInfo;
            if (propertyInfo == null)
            {
                throw new ArgumentException(@"成员不是属性", @"propertyExpression");
            }
            // Non-public getters are included; a property with only a setter returns null here and
            // fails on the next line.
            var getter = propertyInfo.GetGetMethod(true);
            if (getter.IsStatic)
            {
                throw new ArgumentException(@"属性是静态的", @"propertyExpression");
            }
            return body.Member.Name;
        }
    }
}
