/*
 * Writes entries through the shared Common._logger. It can log a method name taken from an
 * expression, or a method call with its argument names and current values at a chosen level. It
 * can also log button clicks and text edits across a control tree.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;

namespace MelriZa 
{
    public static class Logger
    {
        /// <summary>
        /// Works on the printed expression text, keeping what lies after the first dot and before
        /// the next "(", so a body printed as Foo.Bar(x) logs Bar.
        /// </summary>
        public static void logExpression<T>(Expression<Func<T>> expression)
        {
            string expr = expression.Body.ToString();
            string ex = expr.Substring(expr.IndexOf(".") + 1);
            string method = ex.Substring(0, ex.IndexOf("("));
            string msg = string.Format("Method: {0}", method);
            Common._logger.Info(msg);
        }

        public static void logExpressionEx<T>(Expression<Action<T>> expression, int level)
        {
            // The body must be a method call, and each argument must be a field or a captured
            // variable or the cast throws. Each argument is compiled and run to get its current
            // value.
            var methodCall = (MethodCallExpression)expression.Body;
            var methodName = methodCall.Method.Name;
            var parameters = methodCall.Arguments.Select(arg =>
                $"{((MemberExpression)arg).Member.Name} = {Expression.Lambda(arg).Compile().DynamicInvoke()}");
            string msg = string.Format("Method: {0}, Parameters: {1}", methodName, string.Join(", ", parameters));

            // Other level values log nothing.
            if (level == 1)
            {
                Common._logger.Info(msg);
            }
            else if (level == 2)
            {
                Common._logger.Debug(msg);
            }
            else if (level == 3)
            {
                Common._logger.Error(msg);
            }
        }

        /// <summary>
        /// Recurses into nested containers. Handlers are added on every call, so attaching twice
        /// logs each event twice.
        /// </summary>
        public static void AttachControlLoggers(Control control)
        {
            foreach (Control child in control.Controls)
            {
                if (child is Button button)
                {
                    button.Click += (sender, e) =>
                    {
                        string msg = string.Format("Button clicked: {0}, Button Text: {1}", button.Name, button.Text);
                        Common._logger.Info(msg);
                    };
                }
                else if (child is TextBox textBox)
                {
                    textBox.TextChanged += (sender, e) =>
                    {
                        string msg = string.Format("Text changed in TextBox: {0}, New Text: {1}", textBox.Name, textBox.Text);
                        Common._logger.Info(msg);
                    };
                }
                else if (child.HasChildren)
                {
                    AttachControlLoggers(child);
                }
            }
        }
    }
}
