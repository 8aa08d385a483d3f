using System;
using System.Globalization;

namespace taltaTro.Hurricane
{
    public static class CultureContext
    {
        /// <summary>
        /// Wraps the action so it shares the generic path, including its restoring of the captured
        /// cultures before an exception of the action reaches the caller.
        /// </summary>
        public static void Execute(Action action, CultureInfo targetCulture, CultureInfo originCulture = null)
        {
            Execute<object>(() =>
            {
                action();

                return null;
            }, targetCulture, originCulture);
        }

        /// <summary>
        ///     Executes a given func in a culture context
        ///     This is useful to execute culture sensitive calls in an invariant culture ( ex string parsing)
        /// </summary>
        public static T Execute<T>(Func<T> action, CultureInfo targetCulture, CultureInfo originCulture = null)
        {
            // When originCulture is given it becomes both the restored culture and the restored UI
            // culture, replacing whatever was current before the call.
            var currentCulture = originCulture ?? CultureInfo.CurrentCulture;
            var uiCulture = originCulture ?? CultureInfo.CurrentUICulture;

            try
            {
                // A null targetCulture runs the action under the cultures that are already
                // current.
                if (targetCulture != null)
                {
                    CultureInfo.CurrentCulture = targetCulture;
                    CultureInfo.CurrentUICulture = targetCulture;
                }

                // An exception thrown by the action is rethrown below, once the cultures are reset.
                var result = action();

                // reset culture
                CultureInfo.CurrentCulture = currentCulture;
                CultureInfo.CurrentUICulture = uiCulture;

                return result;
            }
            catch
            {
                // reset culture
                CultureInfo.CurrentCulture = currentCulture;
                CultureInfo.CurrentUICulture = uiCulture;

                throw;
            }
        }
    }
}
