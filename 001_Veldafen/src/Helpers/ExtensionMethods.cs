/*
 * Formats Prism navigation parameters as multi-line text: a header, then one tab-indented
 * Key/Value pair per parameter, with null input giving an empty string.
 */
using System.Text;
using Prism.Navigation;

namespace Veldafen.Helpers
{
    public static class ExtensionMethods
    {
        public static string PrettyPrint(this INavigationParameters navParams)
        {
            if (navParams is null)
            {
                return string.Empty;
            }

            var sb = new StringBuilder("NavigationParameters:\n");

            foreach (var pair in navParams)
            {
                sb.AppendLine($"\tKey:{pair.Key}\n\tValue:{pair.Value}");
            }

            return sb.ToString();
        }
    }
}
