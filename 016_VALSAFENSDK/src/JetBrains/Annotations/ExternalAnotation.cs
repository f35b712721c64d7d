using System;

namespace JetBrains.Annotations {
    /// <summary>
    /// Marks a parameter that receives the name of a parameter of the calling method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    sealed class InvokerParameterNameAttribute : Attribute { }

    /// <summary>
    /// Marks an element whose string values need (or don't need) localization.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    sealed class LocalizationRequiredAttribute : Attribute
    {
        /// <summary>
        /// Applying the attribute with no argument sets Required to true; false must be passed
        /// explicitly.
        /// </summary>
        public LocalizationRequiredAttribute() : this(true) { }

        public LocalizationRequiredAttribute(bool required)
        {
            Required = required;
        }

        /// <summary>
        /// With a private setter, Required cannot be given as a named argument where the attribute
        /// is applied, so only the constructor sets it.
        /// </summary>
        public bool Required { get; private set; }
    }

    /// <summary>
    /// Marks a type whose values should not be compared with the equality operator.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
    sealed class CannotApplyEqualityOperatorAttribute : Attribute { }

    /// <summary>
    /// Marks an attribute that may only be applied to types derived from the given base type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    [BaseTypeRequired(typeof(Attribute))]
    sealed class BaseTypeRequiredAttribute : Attribute
    {
        /// <summary>
        /// The NotNull marker asks callers not to pass null, but nothing here checks it.
        /// </summary>
        public BaseTypeRequiredAttribute([NotNull] Type baseType)
        {
            // Stored as given, with no check that baseType actually derives from Attribute.
            BaseType = baseType;
        }

        /// <summary>
        /// Read-only from outside, so the base type is fixed once the attribute is applied.
        /// </summary>
        [NotNull]
        public Type BaseType { get; private set; }
    }

    /// <summary>
    /// Marks a delegate parameter that is invoked while the method runs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    sealed class InstantHandleAttribute : Attribute { }

    /// <summary>
    /// Marks a method that has no observable side effects.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    sealed class PureAttribute : Attribute { }

    /// <summary>
    /// Marks an extension method usable as a source template.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    sealed class SourceTemplateAttribute : Attribute { }

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that a parameter is an MVC master page.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    sealed class AspMvcMasterAttribute : Attribute { }

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that a parameter is an MVC model type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    sealed class AspMvcModelTypeAttribute : Attribute { }

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that a parameter is an MVC partial view.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    sealed class AspMvcPartialViewAttribute : Attribute { }

    /// <summary>
    /// ASP.NET MVC attribute. Suppresses view error checks for the marked element.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    sealed class AspMvcSuppressViewErrorAttribute : Attribute { }

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that a parameter is an MVC display template.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    sealed class AspMvcDisplayTemplateAttribute : Attribute { }

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that a parameter is an MVC editor template.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    sealed class AspMvcEditorTemplateAttribute : Attribute { }

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that a parameter is an MVC template.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    sealed class AspMvcTemplateAttribute : Attribute { }

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that a parameter is an MVC View.
    /// If applied to a method, the MVC View name is calculated implicitly from the context.
    /// Use this attribute for custom wrappers similar to
    /// <c>System.Web.Mvc.Controller.View(Object)</c>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    sealed class AspMvcViewAttribute : Attribute { }

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that a parameter is an MVC view component name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    sealed class AspMvcViewComponentAttribute : Attribute { }

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that a parameter is an MVC view component view.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    sealed class AspMvcViewComponentViewAttribute : Attribute { }

    /// <summary>
    /// ASP.NET MVC attribute. Marks an action selector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    sealed class AspMvcActionSelectorAttribute : Attribute { }

    /// <summary>
    /// Razor attribute. Indicates that a parameter is a Razor section.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    sealed class RazorSectionAttribute : Attribute { }

    /// <summary>
    /// Describes how the marked member accesses a collection.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property)]
    sealed class CollectionAccessAttribute : Attribute
    {
        /// <summary>
        /// The access kind is fixed when the attribute is applied, and the property below returns
        /// it unchanged.
        /// </summary>
        public CollectionAccessAttribute(CollectionAccessType collectionAccessType)
        {
            CollectionAccessType = collectionAccessType;
        }

        public CollectionAccessType CollectionAccessType { get; private set; }
    }

    /// <summary>
    /// Marks an assertion method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    sealed class AssertionMethodAttribute : Attribute { }

    /// <summary>
    /// Marks the condition parameter of an assertion method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    sealed class AssertionConditionAttribute : Attribute
    {
        /// <summary>
        /// The condition kind can only be supplied here, because the property's setter is private.
        /// </summary>
        public AssertionConditionAttribute(AssertionConditionType conditionType)
        {
            ConditionType = conditionType;
        }

        public AssertionConditionType ConditionType { get; private set; }
    }

    /// <summary>
    /// Marks a method that terminates the program.
    /// </summary>
    [Obsolete("Use [ContractAnnotation('=> halt')] instead")]
    [AttributeUsage(AttributeTargets.Method)]
    sealed class TerminatesProgramAttribute : Attribute { }

    /// <summary>
    /// Marks a method that passes a LINQ sequence through.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    sealed class LinqTunnelAttribute : Attribute { }

    /// <summary>
    /// Marks a sequence parameter that is not enumerated.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    sealed class NoEnumerationAttribute : Attribute { }

    /// <summary>
    /// Marks a parameter holding a regular expression pattern.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    sealed class RegexPatternAttribute : Attribute { }

    /// <summary>
    /// Marks a XAML items control.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    sealed class XamlItemsControlAttribute : Attribute { }

    /// <summary>
    /// Marks a property holding the item binding of a XAML items control.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    sealed class XamlItemBindingOfItemsControlAttribute : Attribute { }

    /// <summary>
    /// ASP.NET attribute. Marks a data field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    sealed class AspDataFieldAttribute : Attribute { }

    /// <summary>
    /// ASP.NET attribute. Marks a list of data fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    sealed class AspDataFieldsAttribute : Attribute { }

    /// <summary>
    /// ASP.NET attribute. Marks a property holding a method name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    sealed class AspMethodPropertyAttribute : Attribute { }

    /// <summary>
    /// ASP.NET attribute. Marks a property holding a type name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    sealed class AspTypePropertyAttribute : Attribute
    {
        /// <summary>
        /// The private setter means this flag cannot be set as a named argument.
        /// </summary>
        public bool CreateConstructorReferences { get; private set; }

        /// <summary>
        /// There is no parameterless constructor, so every use of this attribute must pass the
        /// flag.
        /// </summary>
        public AspTypePropertyAttribute(bool createConstructorReferences)
        {
            CreateConstructorReferences = createConstructorReferences;
        }
    }

    /// <summary>
    /// Razor attribute. Marks a common helper method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    sealed class RazorHelperCommonAttribute : Attribute { }

    /// <summary>
    /// Razor attribute. Marks a layout property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    sealed class RazorLayoutAttribute : Attribute { }

    /// <summary>
    /// Razor attribute. Marks a method that writes literal text.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    sealed class RazorWriteLiteralMethodAttribute : Attribute { }

    /// <summary>
    /// Razor attribute. Marks a write method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    sealed class RazorWriteMethodAttribute : Attribute { }

    /// <summary>
    /// Razor attribute. Marks the parameter of a write method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    sealed class RazorWriteMethodParameterAttribute : Attribute { }
}
