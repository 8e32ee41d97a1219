/*
 * Modal message dialog with one OK button. It shows the given text and, on load, localizes its
 * title from the [Settings] Language value in the INI. The static Show helper creates the dialog,
 * attaches it to an owner when one is found, and blocks until the user closes it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using IniParser;
using MivoTec.Core.Configuration;

namespace MivoTec
{
    public partial class MessageBoxOK : Window
    {
        /// <summary>
        /// Static field, so the path is resolved once per process, while the INI file itself is
        /// read again on every load.
        /// </summary>
        private static readonly string IniPath = MivoTecPaths.IniFile;

        public MessageBoxOK(string message)
        {
            InitializeComponent();
            MessageText.Text = message;
        }

        /// <summary>
        /// A missing file, section or key leaves the language at EN, and any exception from reading
        /// or parsing also resets it to EN.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string lang = "EN";

            try
            {
                if (File.Exists(IniPath))
                {
                    var parser = new FileIniDataParser();
                    var data = parser.ReadFile(IniPath);

                    if (data.Sections.ContainsSection("Settings") &&
                        data["Settings"].ContainsKey("Language"))
                    {
                        // A null value becomes EN, and trimming plus uppercasing lets values like
                        // " de " match the DE case.
                        lang = (data["Settings"]["Language"] ?? "EN")
                            .Trim()
                            .ToUpperInvariant();
                    }
                }
            }
            catch
            {
                lang = "EN";
            }

            // Only the title changes between cases; the button text is OK in every case, and
            // unknown codes get the English title.
            switch (lang)
            {
                case "DE":
                    btnOK.Content = "OK";
                    txtb_title.Text = "Nachricht";
                    break;
                case "FR":
                    btnOK.Content = "OK";
                    txtb_title.Text = "Message";
                    break;
                case "ES":
                    btnOK.Content = "OK";
                    txtb_title.Text = "Mensaje";
                    break;
                case "IT":
                    btnOK.Content = "OK";
                    txtb_title.Text = "Messaggio";
                    break;
                case "NL":
                    btnOK.Content = "OK";
                    txtb_title.Text = "Bericht";
                    break;
                case "SE":
                    btnOK.Content = "OK";
                    txtb_title.Text = "Meddelande";
                    break;
                case "DK":
                    btnOK.Content = "OK";
                    txtb_title.Text = "Besked";
                    break;
                case "NO":
                    btnOK.Content = "OK";
                    txtb_title.Text = "Melding";
                    break;
                default:
                    btnOK.Content = "OK";
                    txtb_title.Text = "Message";
                    break;
            }
        }

        /// <summary>
        /// Uses ShowDialog, so the call blocks until the dialog is closed.
        /// </summary>
        public static void Show(string message)
        {
            var window = new MessageBoxOK(message);

            // Prefer the active window as owner; otherwise fall back to MainWindow.
            Window owner =
                Application.Current?.Windows.OfType<Window>()
                    .FirstOrDefault(w => w.IsActive)
                ?? Application.Current?.MainWindow;

            // WPF makes the first window created in an application its MainWindow, so the fallback
            // owner can be this dialog itself, and a window cannot own itself.
            if (owner != null && owner != window)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            window.ShowDialog();
        }

        /// <summary>
        /// Closes without setting DialogResult; Show ignores the dialog result anyway.
        /// </summary>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
