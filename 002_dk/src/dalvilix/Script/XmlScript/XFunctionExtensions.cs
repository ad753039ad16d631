/*
 * Helpers for calling an XFunction safely. ValueOrDef evaluates it against a context and converts
 * the value to T, returning def when the function is null or evaluation or conversion throws.
 * TryExecute evaluates it for its effects only and reports success as a bool.
 */
using System.Collections;
using System.Collections.Generic;

namespace dk.dalvilix.Script.XmlScript
{
    public static class XFunctionExtensions
    {
        public static T ValueOrDef<T>(this XFunction self, T def, IDictionary context)
        {
            if (self == null)
                return def;

            try
            {
                return XFunction.ConvertOrCast<T>(self.Get(context));
            }
            catch
            {
            }

            return def;
        }

        /// <summary>
        /// Returns the same object typed as T, so calls can be chained without losing the subclass
        /// type; null or empty operands add nothing.
        /// </summary>
        public static T Add<T>(this T xfunc, params object[] operands) where T : XFunction
        {
            if (null != operands && operands.Length > 0)
                xfunc.AddOperands(operands);
            return xfunc;
        }

        public static bool TryExecute(this XFunction self, IDictionary context)
        {
            if (self == null)
                return false;

            try
            {
                self.Get(context);
                return true;
            }
            catch
            {
            }

            return false;
        }
    }
}
