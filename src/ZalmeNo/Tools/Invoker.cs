using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace ZalmeNo.Tools
{
    // Reflection shared by the event manager, the FSM and the behaviours: calls with converted arguments, attributed methods.
    internal static class Invoker
    {
        public static object ConvertTo(object value, Type type)
        {
            if (value == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }

            if (type.IsInstanceOfType(value))
            {
                return value;
            }

            Type target = Nullable.GetUnderlyingType(type) ?? type;
            return target.IsEnum
                ? Enum.ToObject(target, value)
                : Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        // A method gets as many of the arguments as it has parameters; missing ones are default.
        public static void Call(MethodInfo method, object target, object[] args)
        {
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[parameters.Length];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = ConvertTo(args != null && i < args.Length ? args[i] : null, parameters[i].ParameterType);
            }

            method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, values, null);
        }

        // Attributed instance methods of type and its bases up to stop, base first; an override is one entry with the attributes of all its declarations.
        public static List<(MethodInfo Method, Attribute[] Attributes)> Scan(Type type, Type stop)
        {
            var types = new List<Type>();
            for (Type t = type; t != null && t != stop; t = t.BaseType)
            {
                types.Insert(0, t);
            }

            var result = new List<(MethodInfo Method, Attribute[] Attributes)>();
            foreach (Type t in types)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Attribute[] attributes = Attribute.GetCustomAttributes(method, false);
                    RuntimeMethodHandle slot = method.GetBaseDefinition().MethodHandle;
                    int index = result.FindIndex(e => e.Method.GetBaseDefinition().MethodHandle == slot);
                    if (index >= 0)
                    {
                        result[index] = (method, result[index].Attributes.Concat(attributes).Distinct().ToArray());
                    }
                    else if (attributes.Length > 0)
                    {
                        result.Add((method, attributes));
                    }
                }
            }

            return result;
        }
    }
}
