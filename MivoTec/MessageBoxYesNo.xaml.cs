/*
 * Asks a yes/no question in a modal window whose button and header texts follow the language code
 * stored in the settings INI file. The caller sets the question with SetMessage and opens the
 * window with ShowDialog. The labels are chosen when the window loads, and the pressed button
 * becomes the dialog result: true for Yes, false for No.
 */
using System.Windows;
using IniParser;
using IniParser.Model;
using MivoTec.Core.Configuration;

namespace MivoTec;

public partial class MessageBoxYesNo : Window
{
    public MessageBoxYesNo()
    {
        InitializeComponent();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        // The INI file is read again each time the dialog loads; a missing or unreadable file reads
        // as empty, so the English texts stay.
        IniData iniData = IniStore.Read(MivoTecPaths.IniFile);
        //check language
        var language = iniData["Settings"]?.ContainsKey("Language") == true ? iniData["Settings"]["Language"].ToUpper() : "EN";
        switch (language)
        {
            case "DE":
                btnYes.Content = "Ja";
                btnNo.Content = "Nein";
                txtb_confirm.Text = "Bitte bestätigen";
                break;
            case "FR":
                btnYes.Content = "Oui";
                btnNo.Content = "Non";
                txtb_confirm.Text = "Confirmation requise";
                break;
            case "ES":
                btnYes.Content = "Sí";
                btnNo.Content = "No";
                txtb_confirm.Text = "Confirmación requerida";
                break;
            case "IT":
                btnYes.Content = "Sì";
                btnNo.Content = "No";
                txtb_confirm.Text = "Conferma richiesta";
                break;
            case "NL":
                btnYes.Content = "Ja";
                btnNo.Content = "Nee";
                txtb_confirm.Text = "Bevestiging vereist";
                break;
            case "SE":
                btnYes.Content = "Ja";
                btnNo.Content = "Nej";
                txtb_confirm.Text = "Bekräftelse krävs";
                break;
            case "DK":
                btnYes.Content = "Ja";
                btnNo.Content = "Nej";
                txtb_confirm.Text = "Bekræftelse kræves";
                break;
            case "NO":
                btnYes.Content = "Ja";
                btnNo.Content = "Nei";
                txtb_confirm.Text = "Bekreftelse kreves";
                break;
            default: // EN
                btnYes.Content = "Yes";
                btnNo.Content = "No";
                txtb_confirm.Text = "Confirmation required";
                break;
        }
    }

    /// <summary>
    /// Sets only the question text. The labels are filled later in Window_Loaded, so this can be
    /// called before the window is shown without being overwritten.
    /// </summary>
    public void SetMessage(string message)
    {
        MessageText.Text = message;
    }

    /// <summary>
    /// Setting DialogResult needs the window to have been opened with ShowDialog; on a window
    /// opened with Show it throws InvalidOperationException.
    /// </summary>
    private void Yes_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }

    private void No_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
