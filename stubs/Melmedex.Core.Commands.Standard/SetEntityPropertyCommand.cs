// Stand-in for the host application's standard commands that set properties of a data object by name.
namespace Melmedex.Core.Commands.Standard
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;
    using Melmedex.Core.DataModel;
    using Melmedex.Core.Units;

    public static class SetEntityPropertyCommand
    {
        /// <summary>Sets the property, converting typed text into the property's own type, and raises EntityModified.</summary>
        public static void InvokeAndWait(ICommandContext context, DataReference reference, string name, object value)
        {
            SetEntityPropertiesCommand.InvokeAndWait(context, reference, new Dictionary<string, object> { { name, value } });
        }
    }

    public static class SetEntityPropertiesCommand
    {
        public static void InvokeAndWait(ICommandContext context, DataReference reference, IDictionary<string, object> values)
        {
            object target = context.Project.Bind<object>(reference);
            foreach (var pair in values)
            {
                PropertyInfo property = target.GetType().GetProperty(pair.Key) ?? throw new ArgumentException("No property " + pair.Key + " on " + reference.Type + ".");
                property.SetValue(target, Convert(pair.Value, property.PropertyType, context));
            }
            context.Project.RaiseDataEvent("EntityModified", new[] { reference }, new List<string>(values.Keys));
        }

        private static object Convert(object value, Type type, ICommandContext context)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            string text = System.Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            if (type == typeof(Quantity))
            {
                return Quantity.Parse(text);
            }
            if (type == typeof(bool))
            {
                return bool.Parse(text);
            }
            if (type == typeof(DataReference))
            {
                throw new ArgumentException("A reference can't be set from the text '" + text + "'.");
            }
            MethodInfo parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            if (parse != null && !type.IsPrimitive)
            {
                return parse.Invoke(null, new object[] { text });
            }
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
