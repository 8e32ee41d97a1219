/*
 * Shows a message with OK and Cancel in a window whose labels follow the language code stored in
 * the settings INI file. The labels are chosen once in the constructor. The answer is kept in
 * IsConfirmed rather than in DialogResult, so the caller reads that property after the window
 * closes, whether it was opened with Show or ShowDialog.
 */
using System.IO;
using System.Windows;
using IniParser;
using MivoTec.Core.Configuration;

namespace MivoTec;

public partial class MessageDialogBox : Window
{
    private static readonly string IniPath = MivoTecPaths.IniFile;
    /// <summary>
    /// Stays false until OK is pressed, so closing the window from its title bar and pressing
    /// Cancel both read as not confirmed.
    /// </summary>
    public bool IsConfirmed { get; private set; }

    public MessageDialogBox(string message)
    {
        InitializeComponent();
        MessageText.Text = message;
        SetButtonLabelsFromLanguage();
    }

    private void SetButtonLabelsFromLanguage()
    {
        // Without the INI file the labels are left as they are and no language is applied.
        if (!File.Exists(IniPath)) return;

        // An unreadable file reads as empty and a missing section as no language: English.
        var iniData = IniStore.Read(IniPath);
        // Upper-casing lets lower-case codes match; any code not listed below gets the English
        // texts.
        var language = iniData["Settings"]?["Language"]?.ToUpper() ?? "EN";
        switch (language)
        {
            case "DE":
                btnOk.Content = "OK";
                btnCancel.Content = "Abbrechen";
                txtb_confirm.Text = "Bestätigung erforderlich";
                break;
            case "FR":
                btnOk.Content = "OK";
                btnCancel.Content = "Annuler";
                txtb_confirm.Text = "Confirmation requise";
                break;
            case "ES":
                btnOk.Content = "OK";
                btnCancel.Content = "Cancelar";
                txtb_confirm.Text = "Se requiere confirmación";
                break;
            case "IT":
                btnOk.Content = "OK";
                btnCancel.Content = "Annulla";
                txtb_confirm.Text = "Conferma richiesta";
                break;
            case "NL":
                btnOk.Content = "OK";
                btnCancel.Content = "Annuleren";
                txtb_confirm.Text = "Bevestiging vereist";
                break;
            case "SE":
                btnOk.Content = "OK";
                btnCancel.Content = "Avbryt";
                txtb_confirm.Text = "Bekräftelse krävs";
                break;
            case "DK":
                btnOk.Content = "OK";
                btnCancel.Content = "Annuller";
                txtb_confirm.Text = "Bekræftelse kræves";
                break;
            case "NO":
                btnOk.Content = "OK";
                btnCancel.Content = "Avbryt";
                txtb_confirm.Text = "Bekreftelse kreves";
                break;
            default: // EN
                btnOk.Content = "OK";
                btnCancel.Content = "Cancel";
                txtb_confirm.Text = "Confirmation required";
                break;
        }
    }
    /// <summary>
    /// Close is called directly, so this also works for a modeless window, where setting
    /// DialogResult would throw.
    /// </summary>
    private void Ok_Click(object sender, RoutedEventArgs e)
    {
        IsConfirmed = true;
        Close();
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        IsConfirmed = false;
        Close();
    }
}
