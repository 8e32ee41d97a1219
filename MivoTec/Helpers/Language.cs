/*
 * Keeps the texts of one language at a time in a single table whose keys ignore case, and hands
 * them out by key. SetLanguage reduces the requested code through Normalize, clears the table,
 * writes the English set with Init_EN and then runs the matching case of ApplyOverrides, which
 * overwrites only the keys that case translates. T reads one key and returns the key name itself
 * when no non-blank text is stored. TF passes whatever T returned to string.Format along with the
 * caller's arguments. Before the first SetLanguage call the table is empty, so both methods hand
 * back keys unchanged.
 */
using MivoTec.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Interop;

namespace MivoTec.Helpers;

/// <summary>
/// EN is internal fallback and always present.
/// Overrides may exist partially and fall back to EN for missing keys.
/// </summary>
public sealed class Language
{
    /// <summary>
    /// Lookups ignore case, so T("ui.brightness") finds the "UI.Brightness" entry. Two keys that
    /// differ only in case share one slot, and the later assignment replaces the earlier. Ordinal
    /// comparison keeps this independent of the current culture.
    /// </summary>
    private readonly Dictionary<string, string> _t =
        new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Only SetLanguage changes this, and afterwards it always holds one of the nine normalized
    /// codes. Until the first SetLanguage call the table is empty even though this reads "EN", so T
    /// returns every key unchanged.
    /// </summary>
    public string Current { get; private set; } = "EN";

    /// <summary>
    /// Rebuilds the whole table on every call, so calling it twice with the same input gives the
    /// same result. Input that Normalize does not recognize selects English rather than failing.
    /// </summary>
    public void SetLanguage(string lang)
    {
        // Current stores the normalized code. SetLanguage("da-DK") leaves "DK" here, the same
        // value ApplyOverrides switches on.
        Current = Normalize(lang);
        // Clearing rebuilds the table from scratch, so no text of the previous language is left.
        _t.Clear();
        // English has to be written before the overrides so the translated values replace it. In
        // the reverse order, the English text would overwrite every translated key.
        Init_EN();
        // For EN no case matches and the English table stays as it is.
        ApplyOverrides(Current);
    }

    /// <summary>
    /// Returns the text for a key, or the key itself when no non-blank text exists. A missing entry
    /// then shows on screen as its key name rather than as an empty label.
    /// </summary>
    public string T(string key)
    {
        // An empty or whitespace-only value counts as absent and yields the key, not the English
        // text. The override has already replaced the English entry, so no English copy is left to
        // fall back on. A null key makes the dictionary lookup throw ArgumentNullException. For
        // any other key the result is never null.
        if (_t.TryGetValue(key, out var v) && !string.IsNullOrWhiteSpace(v))
            return v;

        // If missing, return the key itself (easy to spot in QA)
        return key;
    }

    /// <summary>
    /// TF(key, null) passes a null array and returns the plain template. TF(key, (object)null)
    /// passes one null argument, which string.Format renders as an empty string. Arguments beyond
    /// the template's highest index are ignored.
    /// </summary>
    public string TF(string key, params object[] args)
    {
        // T never returns null, so the template is always usable here. For an unknown key the
        // template is the key name, which has no braces, so TF returns that name unchanged
        // whatever arguments come in.
        var fmt = T(key);
        // With no arguments the template comes back as stored. Placeholders such as "{0}" stay
        // literal, and a doubled "{{" is not reduced to one brace as it would be on the formatted
        // path.
        if (args is null || args.Length == 0)
            return fmt;

        // The format culture is the thread's CurrentCulture, not the language in Current. With a
        // de-DE thread culture, 0.5 prints as "0,5" even when Current is "EN". The catch turns a
        // FormatException into the raw template with its braces visible, instead of an exception.
        // That covers a template naming {5} when only two arguments came in, and a malformed
        // translated template. It also hides any exception an argument throws while formatting
        // itself.
        try { return string.Format(CultureInfo.CurrentCulture, fmt, args); }
        catch { return fmt; }
    }

    // ------------------------------------------------------------
    // Language normalization/mapping
    // ------------------------------------------------------------
    private static string Normalize(string lang)
    {
        // Maps free-form input onto exactly nine codes: EN, DE, FR, ES, IT, NL, DK, SE and NO.
        // Danish, Swedish and Norwegian use DK, SE and NO, so "DA" becomes "DK", "SV" becomes
        // "SE", and "NB" or "NN" become "NO". Only the regional forms listed below are recognized,
        // and an underscore only in NL_BE. "DE-AT", "FR-CA", "NL_NL" and "pt-BR" all end as EN,
        // and so does null, empty or blank input. Each output code maps to itself, so passing
        // Current back into SetLanguage rebuilds the same table.
        if (string.IsNullOrWhiteSpace(lang))
            return "EN";

        // ToUpperInvariant keeps the mapping independent of the user's culture. Under a Turkish
        // culture, a culture-sensitive ToUpper turns "it" into "İT" with a dotted capital I. That
        // matches nothing below and would end as EN, while the invariant form gives "IT". Trimming
        // lets " de-de " match as well.
        lang = lang.Trim().ToUpperInvariant();

        // Allow legacy/IETF-ish inputs:
        // nl-NL / nl_BE -> NL
        if (lang is "NL-NL" or "NL_BE" or "NL-BE") return "NL";
        // de-DE -> DE
        if (lang is "DE-DE") return "DE";
        // fr-FR -> FR
        if (lang is "FR-FR") return "FR";
        // es-ES -> ES
        if (lang is "ES-ES") return "ES";
        // it-IT -> IT
        if (lang is "IT-IT") return "IT";

        // da-DK -> DK
        if (lang is "DA" or "DA-DK") return "DK";

        // sv-SE -> SE
        if (lang is "SV" or "SV-SE") return "SE";

        // nb-NO / nn-NO -> NO
        if (lang is "NB" or "NB-NO" or "NN" or "NN-NO") return "NO";

        // If user already gave supported ISO2
        return lang is "EN" or "DE" or "SE" or "FR" or "ES" or "IT" or "NL" or "DK" or "NO"
            ? lang
            : "EN";
    }

    // ------------------------------------------------------------
    // Minimal EN fallback (small, stable)
    // ------------------------------------------------------------
    private void Init_EN()
    {
        // Startup / Engine
        _t["Startup.Starting"] = "Starting...";
        // Every assignment in these tables uses the indexer, so a key written twice keeps the last
        // value and never throws as Add would. This English set is the fallback for every
        // language. A key that neither this set nor the active language's case writes makes T
        // return the key name.
        _t["Startup.LoadingConfiguration"] = "Loading configuration...";
        // Each language case below assigns to this same key. The dictionary's case-insensitive
        // comparer makes "startup.enginemode" and "Startup.EngineMode" one slot, so a translation
        // replaces this entry instead of sitting beside it as a second one.
        _t["Startup.EngineMode"] = "Engine mode...";
        // Progress texts such as this one end with "..." and the finished states Startup.Done and
        // Startup.Failed end with a single period. Every language case keeps that split for these
        // three keys, from "Abschließen..." and "Fertig." in German to "Fullfører..." and
        // "Ferdig." in Norwegian.
        _t["Startup.Finalizing"] = "Finalizing...";
        // Startup.Done and Startup.Step9 both read "Done." in English but are two keys, so a
        // language may word them apart. Italian does, with "Completato." for the one and "Fatto."
        // for the other.
        _t["Startup.Done"] = "Done.";
        // No placeholder is stored here, so this text can be passed whole as an argument. With
        // English active, TF("UI.StatusPrefix", T("Startup.Failed")) gives "Status: Failed.".
        _t["Startup.Failed"] = "Failed.";

        // UI
        _t["UI.StatusPrefix"] = "Status: {0}";

        // Startup Steps
        _t["Startup.Step0"] = "Applying language...";
        // Step keys are looked up by name, so the order of these lines has no effect. Step4b to
        // Step4d following Step5 changes nothing for callers.
        _t["Startup.Step1"] = "Checking projection mode...";
        // The step keys are plain texts without slots. The English table writes twelve of them,
        // Step0 to Step5, Step4b to Step4d, and Step7 to Step9. Each of the eight language cases
        // writes the same twelve, so once a translated language is active no step text comes from
        // English.
        _t["Startup.Step2"] = "Discovering displays...";
        // Where English uses an ampersand, the translations write the conjunction out, as "und" in
        // German, "et" in French and "y" in Spanish. The key stays "Startup.Step3" in every table,
        // so only the text differs between languages.
        _t["Startup.Step3"] = "Applying resolution & refresh rate...";
        _t["Startup.Step4"] = "Reading layout...";
        _t["Startup.Step5"] = "Applying layout...";
        // ForceLeft/Right stays as written in every language's version of this step.
        _t["Startup.Step4b"] = "Evaluating ForceLeft/Right rules...";
        _t["Startup.Step4c"] = "Calculating display positions...";
        _t["Startup.Step4d"] = "Positioning displays...";
        _t["Startup.Step7"] = "Applying monitor settings...";
        _t["Startup.Step8"] = "Setting primary monitor...";
        _t["Startup.Step9"] = "Done.";

        // ----------------------------
        // UI: Main
        // ----------------------------
        _t["UI.Brightness"] = "Brightness";
        // T("UI.Brightness") returns "Brightness" while English is active, and "Helligkeit" once
        // SetLanguage("de") has run. The German case writes the same key over this value, so the
        // English text is gone from the table after that call.
        _t["UI.Contrast"] = "Contrast";
        // UI.SyncMonitors and UI.SyncBnC are short labels. Their longer explanations live under
        // TT.SyncMonitors and TT.SyncBnC, which are separate keys and are read with separate T
        // calls.
        _t["UI.SyncMonitors"] = "Sync monitors";
        _t["UI.SyncBnC"] = "Sync brightness and contrast";
        // No language case sets UI.OK, so every language shows this English "OK".
        _t["UI.OK"] = "OK";
        // UI.Reset and UI.FactoryReset.Title share only the start of their names. A dotted key is
        // one flat string in the dictionary, not a path into nested tables, so nothing links the
        // two entries and renaming one leaves the other untouched.
        _t["UI.Reset"] = "Reset";
        // The factory-reset title and its message are two keys, each read with its own T call.
        // Neither depends on the other, so translating one without the other leaves that one in
        // English.
        _t["UI.FactoryReset.Title"] = "Reset MivoTec configuration";
        // Each "\n\n" leaves a blank line between paragraphs, and the bullets are literal
        // characters in the string. Every translated version keeps the same line layout.
        _t["UI.FactoryReset.Message"] = "This will restore the settings to the initial first-run configuration.\n\n• The configuration file will be overwritten with default values\n• Your current settings will be lost\n\nContinue?";

        // ----------------------------
        // UI: Arrange / Display Layout
        // ----------------------------
        _t["UI.ArrangeTitle"] = "Configure display settings";
        // Every key in this block, from UI.ArrangeTitle to UI.SetAsDefaultValues, is written again
        // by each of the eight language cases, so none of these labels stays English once a
        // translated language is active.
        _t["UI.ArrangeSubtitle"] = "Use the sliders to change the settings";
        _t["UI.DetailsAdjustments"] = "Details & adjustments";
        // UI.WindowsDisplaySettings and TT.WindowsDisplaySettings hold the same English words
        // under two keys. Each case sets them separately, and Swedish uses that freedom: "Windows
        // skärminställningar" for the label and "Windows bildskärmsinställningar" for the tooltip.
        _t["UI.WindowsDisplaySettings"] = "Windows Display Settings";
        _t["UI.MonitorLayout"] = "Monitor layout";
        _t["UI.ChooseAlignment"] = "Choose an alignment preset";
        // Left, center and right are three full labels rather than one template with a side slot.
        // Each language therefore builds its own phrase, such as "Laptop links" in German and
        // "Portátil a la izquierda" in Spanish, without any word order forced by a template.
        _t["UI.LaptopLeft"] = "Laptop left";
        _t["UI.LaptopCenter"] = "Laptop center";
        _t["UI.LaptopRight"] = "Laptop right";
        _t["UI.FreeConfig"] = "Free configuration";
        _t["UI.Alignment"] = "Vertical aligment";
        // The three alignment choices are bare words here. The tooltips TT.AlignTop,
        // TT.AlignCenter and TT.AlignBottom hold full sentences and are kept under their own keys,
        // so label and tooltip are looked up independently.
        _t["UI.AlignTop"] = "Top";
        _t["UI.AlignCenter"] = "Center";
        _t["UI.AlignBottom"] = "Bottom";
        _t["UI.ReverseDisplays"] = "Reverse external displays";
        // UI.PrimaryMonitor and UI.ChoosePrimary have related names but different texts, "Primary
        // monitor" and "Current primary monitor". Each is read under its own key, and the
        // translations word them apart as well, as "Hauptmonitor" and "Aktueller primärer Monitor"
        // in German.
        _t["UI.PrimaryMonitor"] = "Primary monitor";
        _t["UI.ChoosePrimary"] = "Current primary monitor";
        // UI.RefreshUI and TT.RefreshMonitors both speak of refreshing monitor information, yet
        // their names differ after the prefix. A search for one key name does not find the other,
        // so both need checking when one text changes.
        _t["UI.RefreshUI"] = "Update monitor information";
        // UI.SetAsDefaultValues is a plain label with no slot. It is kept apart from the
        // save-scope texts that follow it, which have keys of their own.
        _t["UI.SetAsDefaultValues"] = "Set as default values";

        // The save-scope group holds a title, one question and four answer texts: AllMonitors,
        // ThisModel, ThisMonitor and Disregard. None has a slot, so the question names no monitor
        // and each answer has to be fetched on its own.
        _t["UI.SaveScope.Title"] = "Save settings";
        _t["UI.SaveScope.Message"] = "Where would you like to save these brightness and contrast values as defaults?";
        // The three scope answers run from widest to narrowest: all monitors, one model, one
        // monitor. None carries a slot, so the model or monitor in question is never named inside
        // the text itself.
        _t["UI.SaveScope.AllMonitors"] = "All monitors";
        _t["UI.SaveScope.ThisModel"] = "This model";
        _t["UI.SaveScope.ThisMonitor"] = "This monitor";
        // Only the text changes with the language, for instance "Verwerfen" in German and
        // "Annuleren" in Dutch. The key stays "UI.SaveScope.Disregard", so a lookup by key gives
        // the right word whatever Current holds.
        _t["UI.SaveScope.Disregard"] = "Disregard";
        // Under the OnClose prefix every table stores only a title and a message; no answer texts
        // exist under that prefix in any of the tables.
        _t["UI.SaveScope.OnClose.Title"] = "Unsaved changes";
        // The message speaks of brightness or contrast in general and has no slot saying which
        // values changed or on which monitor.
        _t["UI.SaveScope.OnClose.Message"] = "You have adjusted brightness or contrast. Save these values as defaults before closing?";
        // The three firmware texts carry no slot, so they name neither the monitor nor a firmware
        // level. A sentence built from them can only say that an upgrade exists or that none is
        // needed.
        _t["UI.FirmwareUpgradeAvailable"] = "A firmware upgrade is available for this monitor.";
        _t["UI.FirmwareUpToDate"] = "This monitor already has the required firmware version.";
        // The short button word is a key of its own, apart from the two sentences above. That lets
        // German write "Aktualisieren" here while the sentence speaks of a "Firmware-Upgrade".
        _t["UI.FirmwareUpdate"] = "Update";

        // ----------------------------
        // Tooltips
        // ----------------------------
        _t["TT.Minimize"] = "Minimize";
        // Tooltip keys use the TT prefix. TT.Minimize and TT.Close are bare words and share no key
        // with any UI label, so the two groups are translated independently.
        _t["TT.Close"] = "Close";
        // The adjust tooltips speak of "the monitor shown above" and carry no slot for a monitor
        // name, so T returns one and the same text wherever it is shown.
        _t["TT.AdjustBrightness"] = "Adjust the brightness of the monitor shown above.";
        _t["TT.AdjustContrast"] = "Adjust the contrast of the monitor shown above.";
        // The per-side tooltips are whole sentences with the side written in. Status.DefaultsSaved
        // works differently and receives the side word in its {0} slot.
        _t["TT.SetDefaultsLeft"] = "Set the default values for your left monitor.";
        _t["TT.SetDefaultsRight"] = "Set the default values for your right monitor.";
        _t["TT.SyncBnC"] = "Set brightness and contrast to the same value using one slider.";
        _t["TT.SyncMonitors"] = "Sync both monitors so they use the same values.";
        // The "(s)" keeps one text for one or more external monitors. There is no count slot, so
        // no singular or plural is chosen at run time; each translation writes its own fixed form.
        _t["TT.PresetLaptopLeft"] = "Select this preset to position the laptop display to the left of the external monitor(s).";
        _t["TT.PresetLaptopCenter"] = "Select this preset to center the laptop display beneath the external monitor(s).";
        _t["TT.PresetLaptopRight"] = "Select this preset to position the laptop display to the right of the external monitor(s).";
        // Windows 11 is named inside the text in every language's version of this tooltip. The
        // typographic apostrophe in "11’s" is an ordinary character of the string and comes back
        // from T as written.
        _t["TT.PresetFree"] = "Apply this preset to align displays through Windows 11’s built-in Display Settings.";
        _t["TT.AlignBottom"] = "Ensure all monitors are bottom-aligned to the display with the greatest vertical resolution";
        _t["TT.ReverseExternal"] = "Reverses the external monitors when the main display is positioned on the right.";
        _t["TT.WindowsDisplaySettings"] = "Windows Display Settings";
        _t["TT.RefreshMonitors"] = "Refresh monitor information displayed above.";
        _t["TT.DarkMode"] = "Use this option to display the application in Dark Mode.";
        // TT.Reset speaks of application defaults, and UI.FactoryReset.Message of the
        // configuration file. They are unrelated keys, and neither text is derived from the other.
        _t["TT.Reset"] = "Reset brightness and contrast to default application values";
        // TT.OK is written by every language case, while UI.OK is written only here. With German
        // active, T("UI.OK") still gives "OK" and T("TT.OK") gives the German sentence.
        _t["TT.OK"] = "Save and apply alignment of the external monitors";
        _t["TT.AlignTop"] = "Align all monitors vertically at the top.";
        _t["TT.AlignCenter"] = "Align all monitors vertically at the center.";
        _t["TT.AlignBottom"] = "Align all monitors vertically at the bottom.";
        _t["TT.ReverseExternal"] = "Reverse the position of the external monitors (left ↔ right).";
        // ----------------------------
        // Status
        // ----------------------------
        _t["Side.Left"] = "left";
        // The side words are lower case, so they read naturally inside the {0} slot of
        // Status.DefaultsSaved and Msg.DefaultsSet. With "right", the status reads "Defaults saved
        // for new right monitors (from Monitor A)."
        _t["Side.Right"] = "right";

        // This key sits apart from the other status keys, but the position of an assignment
        // matters only for a key written twice, so moving this line changes nothing.
        _t["Status.CheckingCurrentLayout"] = "Checking current layout.";

        // Status.Initializing and Status.BusyInitializing are two keys with two wordings. Spanish
        // keeps them apart as "Iniciando..." and "Inicializando.".
        _t["Status.Initializing"] = "Initializing...";
        // Status.CheckingProjectionMode and Startup.Step1 share their English words under two
        // keys. Danish shows they can differ: "Kontrollerer projektionsmodus..." for the step and
        // "Kontrollerer projiceringstilstand..." for the status.
        _t["Status.CheckingProjectionMode"] = "Checking projection mode...";
        _t["Status.SavingLayout"] = "Saving layout...";
        // Status.ApplyingLayout and Startup.Step5 share their English words under different keys.
        // Every case writes both, so a translation can word them differently, and Spanish does:
        // "Aplicando disposición..." for the step and "Aplicando el diseño..." for the status.
        _t["Status.ApplyingLayout"] = "Applying layout...";
        _t["Status.Ready"] = "Ready.";
        // The key spellings mix case styles, "RefreshingUi" here and "UIRefreshed" below. Because
        // lookups ignore case, T("Status.RefreshingUI") finds this entry too, but a key with any
        // other letter changed does not.
        _t["Status.RefreshingUi"] = "Refreshing UX/UI...";
        _t["Status.UIRefreshed"] = "UX/UI refreshed.";
        
        // None of the three layout outcome texts has a slot, so no monitor name or error detail
        // can be placed into them through TF.
        _t["Status.LayoutAppliedSuccessfully"] = "Layout applied successfully.";
        _t["Status.LayoutAppliedAndVerified"] = "Layout applied and verified.";
        _t["Status.LayoutVerificationFailed"] = "Layout verification failed.";
        _t["Status.BusyInitializing"] = "Busy initializing.";
        // "INI" stays untranslated in every language's text, for example "INI-Pfad" in German,
        // "Chemin INI" in French and "INI-bane" in Norwegian.
        _t["Status.IniPathNotSet"] = "INI path not set.";
        // Every language case writes this key, so it never falls back to English after a language
        // switch.
        _t["Status.RefreshingMonitorInfo"] = "Refreshing Monitor Info...";
        // Only this table and the NL case set this key. DE, FR, ES, IT, DK, SE and NO show this
        // English text.
        _t["Status.PowerModeChangedReinit"] = "Power mode changed. Reinitializing...";
        
        // Two slots. TF("Status.DefaultsSaved", "left", "Monitor A") gives "Defaults saved for new
        // left monitors (from Monitor A)." With only one argument the format fails and TF returns
        // this template with its braces.
        _t["Status.DefaultsSaved"] = "Defaults saved for new {0} monitors (from {1}).";
        // One slot, and the source sits in {0}. Passing the two Status.DefaultsSaved arguments
        // here gives "Defaults saved for new monitors (from left)." because the extra argument is
        // dropped.
        _t["Status.DefaultsSavedNoSide"] = "Defaults saved for new monitors (from {0}).";
        // No placeholders, so TF with arguments returns this text unchanged.
        _t["Status.DefaultsCopyToM2Ok"] = "Defaults saved for Monitor 1 and copied to Monitor 2.";
        // "Monitor 1" and "Monitor 2" are literal words in these texts, not slots, so a different
        // pair of monitors cannot be named through TF. The failure text reports the save for
        // Monitor 1 as done and only the copy as failed.
        _t["Status.DefaultsCopyToM2Fail"] = "Defaults saved for Monitor 1, but failed copying to Monitor 2.";
        // The failure text has no slot for a cause, so TF with arguments gives it back unchanged.
        _t["Status.DefaultsSaveFailed"] = "Failed to save default values.";
        // Six slots, {0} to {5}. TF("Msg.DefaultsSet", "left", "Monitor A", "Brightness", 70,
        // "Contrast", 50) yields "Default values for new left monitors were set from:". Then come
        // a blank line, "Monitor A", another blank line, and "Brightness: 70" and "Contrast: 50"
        // on lines of their own. With fewer than six arguments TF returns the raw template.
        _t["Msg.DefaultsSet"] = "Default values for new {0} monitors were set from:\n\n{1}\n\n{2}: {3}\n{4}: {5}";
        // Same layout as Msg.DefaultsSet without the side slot, so every index is one lower: five
        // arguments, {0} to {4}.
        _t["Msg.DefaultsSetNoSide"] = "Default values for new monitors were set from:\n\n{0}\n\n{1}: {2}\n{3}: {4}";
    }

    // ------------------------------------------------------------
    // Apply overrides (only missing keys in overrides fall back to EN)
    // ------------------------------------------------------------
    private void ApplyOverrides(string lang)
    {
        // There is no default branch, so "EN" matches no case and keeps the English table as
        // built. A case only writes keys. Keys it leaves out keep the English text already
        // present. Every translated template has to keep the English placeholder
        // indices, because callers pass the same arguments whatever the language.
        switch (lang)
        {
            // ========================
            // GERMAN
            // ========================
            case "DE":
                // Startup / Engine
                _t["Startup.Starting"] = "Starten...";
                // Reached for "DE" and "DE-DE". Like every case here, it leaves UI.OK to the
                // English table.
                _t["Startup.LoadingConfiguration"] = "Konfiguration wird geladen...";
                // German keeps the English word "Engine" in this text, as Italian, Dutch, Danish,
                // Swedish and Norwegian do, while French writes "moteur" and Spanish "motor".
                _t["Startup.EngineMode"] = "Engine-Modus...";
                _t["Startup.Finalizing"] = "Abschließen...";
                _t["Startup.Done"] = "Fertig.";
                // With German active, TF("UI.StatusPrefix", T("Startup.Failed")) gives "Status:
                // Fehlgeschlagen.", because the German case writes the prefix template with the
                // same {0}.
                _t["Startup.Failed"] = "Fehlgeschlagen.";
                
                //UI
                _t["UI.StatusPrefix"] = "Status: {0}";

                // Startup Steps
                _t["Startup.Step0"] = "Sprache wird angewendet...";
                _t["Startup.Step1"] = "Projektionsmodus wird geprüft...";
                _t["Startup.Step2"] = "Bildschirme werden ermittelt...";
                _t["Startup.Step3"] = "Auflösung und Bildwiederholrate werden angewendet...";
                _t["Startup.Step4"] = "Layout wird gelesen...";
                _t["Startup.Step5"] = "Layout wird angewendet...";
                _t["Startup.Step4b"] = "ForceLeft/Right-Regeln werden ausgewertet...";
                _t["Startup.Step4c"] = "Bildschirmpositionen werden berechnet...";
                _t["Startup.Step4d"] = "Bildschirme werden positioniert...";
                _t["Startup.Step7"] = "Monitoreinstellungen werden angewendet...";
                _t["Startup.Step8"] = "Primärmonitor wird gesetzt...";
                _t["Startup.Step9"] = "Fertig.";

                // ----------------------------
                // UI: Main
                // ----------------------------
                _t["UI.Brightness"] = "Helligkeit";
                _t["UI.Contrast"] = "Kontrast";
                _t["UI.SyncMonitors"] = "Monitore synchronisieren";
                _t["UI.SyncBnC"] = "Helligkeit und Kontrast synchronisieren";
                _t["UI.Reset"] = "Zurücksetzen";
                _t["UI.FactoryReset.Title"] = "MivoTec-Konfiguration zurücksetzen";
                _t["UI.FactoryReset.Message"] = "Dies stellt die Einstellungen auf die ursprüngliche Erstkonfiguration zurück.\n\n• Die Konfigurationsdatei wird mit Standardwerten überschrieben\n• Ihre aktuellen Einstellungen gehen verloren\n\nFortfahren?";

                // ----------------------------
                // UI: Arrange / Display Layout
                // ----------------------------
                _t["UI.ArrangeTitle"] = "Anzeigeeinstellungen konfigurieren";
                _t["UI.ArrangeSubtitle"] = "Verwenden Sie die Schieberegler, um die Einstellungen zu ändern";
                _t["UI.DetailsAdjustments"] = "Details & Anpassungen";
                _t["UI.WindowsDisplaySettings"] = "Windows-Anzeigeeinstellungen";
                // UI.MonitorLayout reads "Anzeigelayout" here while the status texts below use
                // "Layout" alone. Each key is translated on its own, so no shared term is enforced
                // across keys.
                _t["UI.MonitorLayout"] = "Anzeigelayout";
                _t["UI.ChooseAlignment"] = "Wählen Sie eine Ausrichtungsvoreinstellung";
                _t["UI.LaptopLeft"] = "Laptop links";
                _t["UI.LaptopCenter"] = "Laptop zentriert";
                _t["UI.LaptopRight"] = "Laptop rechts";
                _t["UI.FreeConfig"] = "Freie Konfiguration";
                _t["UI.Alignment"] = "Vertikale Ausrichtung";
                _t["UI.AlignTop"] = "Oben";
                _t["UI.AlignCenter"] = "Mitte";
                _t["UI.AlignBottom"] = "Unten";
                _t["UI.ReverseDisplays"] = "Externe Bildschirme umkehren";
                _t["UI.PrimaryMonitor"] = "Hauptmonitor";
                _t["UI.ChoosePrimary"] = "Aktueller primärer Monitor";
                _t["UI.RefreshUI"] = "Monitorinformationen aktualisieren";
                _t["UI.SetAsDefaultValues"] = "Als Standardwerte festlegen";

                _t["UI.SaveScope.Title"] = "Einstellungen speichern";
                // The German question asks for whom the values are saved, where the English asks
                // where. The key and the four answer keys below stay the same, so only the wording
                // moves.
                _t["UI.SaveScope.Message"] = "Für wen sollen diese Helligkeits- und Kontrastwerte als Standard gespeichert werden?";
                _t["UI.SaveScope.AllMonitors"] = "Alle Monitore";
                _t["UI.SaveScope.ThisModel"] = "Dieses Modell";
                _t["UI.SaveScope.ThisMonitor"] = "Dieser Monitor";
                _t["UI.SaveScope.Disregard"] = "Verwerfen";
                _t["UI.SaveScope.OnClose.Title"] = "Nicht gespeicherte Änderungen";
                _t["UI.SaveScope.OnClose.Message"] = "Sie haben Helligkeit oder Kontrast angepasst. Vor dem Schließen als Standard speichern?";
                _t["UI.FirmwareUpgradeAvailable"] = "Für diesen Monitor ist ein Firmware-Upgrade verfügbar.";
                _t["UI.FirmwareUpToDate"] = "Dieser Monitor verfügt bereits über die erforderliche Firmware-Version.";
                _t["UI.FirmwareUpdate"] = "Aktualisieren";

                // ----------------------------
                // Tooltips
                // ----------------------------
                _t["TT.Minimize"] = "Minimieren";
                _t["TT.Close"] = "Schließen";
                _t["TT.AdjustBrightness"] = "Passen Sie die Helligkeit des oben angezeigten Monitors an.";
                _t["TT.AdjustContrast"] = "Passen Sie den Kontrast des oben angezeigten Monitors an.";

                // These German tooltips write "linken" and "rechten" into the sentence. They do
                // not read Side.Left or Side.Right, so changing those side words leaves these
                // texts as they are.
                _t["TT.SetDefaultsLeft"] = "Legen Sie die Standardwerte für Ihren linken Monitor fest.";
                _t["TT.SetDefaultsRight"] = "Legen Sie die Standardwerte für Ihren rechten Monitor fest.";

                _t["TT.SyncBnC"] = "Stellen Sie Helligkeit und Kontrast mit einem Schieberegler auf denselben Wert ein.";
                _t["TT.SyncMonitors"] = "Synchronisieren Sie beide Monitore, sodass sie dieselben Werte verwenden.";
                
                // German writes the plural "Monitoren" outright instead of the "(s)" form of the
                // English text. The three preset tooltips follow the same pattern.
                _t["TT.PresetLaptopLeft"] = "Wählen Sie diese Voreinstellung, um das Laptop-Display links von den externen Monitoren zu positionieren.";
                _t["TT.PresetLaptopCenter"] = "Wählen Sie diese Voreinstellung, um das Laptop-Display unter den externen Monitoren zu zentrieren.";
                _t["TT.PresetLaptopRight"] = "Wählen Sie diese Voreinstellung, um das Laptop-Display rechts von den externen Monitoren zu positionieren.";
                _t["TT.PresetFree"] = "Wenden Sie diese Voreinstellung an, um die Monitore über die integrierten Anzeigeeinstellungen von Windows 11 auszurichten.";
                _t["TT.AlignBottom"] = "Stellen Sie sicher, dass alle Monitore am unteren Rand am Monitor mit der größten vertikalen Auflösung ausgerichtet sind.";
                _t["TT.ReverseExternal"] = "Kehrt die externen Monitore um, wenn der Hauptbildschirm rechts positioniert ist.";
                
                _t["TT.WindowsDisplaySettings"] = "Windows-Anzeigeeinstellungen";
                _t["TT.RefreshMonitors"] = "Aktualisieren Sie die oben angezeigten Monitorinformationen.";
                _t["TT.DarkMode"] = "Verwenden Sie diese Option, um die Anwendung im Dunkelmodus anzuzeigen.";
                _t["TT.Reset"] = "Helligkeit und Kontrast auf die Standardwerte der Anwendung zurücksetzen";
                _t["TT.OK"] = "Ausrichtung der externen Monitore speichern und anwenden";
                _t["TT.AlignTop"] = "Alle Monitore oben vertikal ausrichten.";
                _t["TT.AlignCenter"] = "Alle Monitore vertikal in der Mitte ausrichten.";
                _t["TT.AlignBottom"] = "Alle Monitore unten vertikal ausrichten.";
                _t["TT.ReverseExternal"] = "Die Position der externen Monitore umkehren (links ↔ rechts).";
                // ----------------------------
                // Status
                // ----------------------------
                _t["Side.Left"] = "linken";
                // The German side words are declined forms, "linken" and "rechten". TF applies no
                // grammar of its own, so the slot of Status.DefaultsSaved or Msg.DefaultsSet
                // receives them exactly as passed.
                _t["Side.Right"] = "rechten";

                _t["Status.Initializing"] = "Initialisierung...";
                _t["Status.CheckingProjectionMode"] = "Projektionsmodus wird geprüft...";
                _t["Status.CheckingCurrentLayout"] = "Aktuelles Layout wird geprüft...";
                _t["Status.SavingLayout"] = "Layout wird gespeichert...";
                _t["Status.ApplyingLayout"] = "Layout wird angewendet...";
                _t["Status.Ready"] = "Bereit.";
                _t["Status.UIRefreshed"] = "UX/UI aktualisiert...";
                _t["Status.LayoutAppliedSuccessfully"] = "Layout erfolgreich angewendet.";
                _t["Status.LayoutAppliedAndVerified"] = "Layout angewendet und überprüft.";
                _t["Status.LayoutVerificationFailed"] = "Layout-Überprüfung fehlgeschlagen.";
                _t["Status.BusyInitializing"] = "Initialisierung läuft.";
                _t["Status.IniPathNotSet"] = "INI-Pfad ist nicht gesetzt.";
                _t["Status.RefreshingUi"] = "Benutzeroberfläche wird aktualisiert...";
                _t["Status.RefreshingMonitorInfo"] = "Monitorinformationen werden aktualisiert...";
                
                // The indices match the English template: {0} before "Monitore" and {1} as the
                // source. One argument list therefore serves every language.
                _t["Status.DefaultsSaved"] = "Standardwerte für neue {0} Monitore gespeichert (von {1}).";
                // With German active, TF("Status.DefaultsSavedNoSide", "Monitor A") gives
                // "Standardwerte für neue Monitore gespeichert (von Monitor A).".
                _t["Status.DefaultsSavedNoSide"] = "Standardwerte für neue Monitore gespeichert (von {0}).";
                _t["Status.DefaultsCopyToM2Ok"] = "Standardwerte gespeichert und nach Monitor 2 kopiert.";
                _t["Status.DefaultsCopyToM2Fail"] = "Standardwerte für Monitor 1 gespeichert, Kopieren nach Monitor 2 fehlgeschlagen.";
                _t["Status.DefaultsSaveFailed"] = "Standardwerte konnten nicht gespeichert werden.";
                // TF("Msg.DefaultsSet", "linken", "Monitor A", "Helligkeit", 70, "Kontrast", 50)
                // gives a first line "Standardwerte für neue linken Monitore wurden übernommen
                // von:". Then come "Monitor A" between blank lines and "Helligkeit: 70" and
                // "Kontrast: 50" on lines of their own.
                _t["Msg.DefaultsSet"] = "Standardwerte für neue {0} Monitore wurden übernommen von:\n\n{1}\n\n{2}: {3}\n{4}: {5}";
                _t["Msg.DefaultsSetNoSide"] = "Standardwerte für neue Monitore wurden übernommen von:\n\n{0}\n\n{1}: {2}\n{3}: {4}";
                // Each case has to end in break. C# rejects a non-empty case that falls through
                // into the next, so dropping one fails to compile.
                break;

            // ========================
            // FRENCH
            // ========================
            case "FR":
                // Startup / Engine
                _t["Startup.Starting"] = "Démarrage...";
                // Reached for "FR" and "FR-FR". Other French regional forms normalize to EN and
                // never get here.
                _t["Startup.LoadingConfiguration"] = "Chargement de la configuration...";
                _t["Startup.EngineMode"] = "Mode moteur...";
                _t["Startup.Finalizing"] = "Finalisation...";
                _t["Startup.Done"] = "Terminé.";
                // With French active, TF("UI.StatusPrefix", T("Startup.Failed")) gives "Statut:
                // Échec.", because French writes its own prefix word around the same {0}.
                _t["Startup.Failed"] = "Échec.";
                
                // UI
                _t["UI.StatusPrefix"] = "Statut: {0}";

                // Startup Steps
                _t["Startup.Step0"] = "Application de la langue...";
                _t["Startup.Step1"] = "Vérification du mode de projection...";
                _t["Startup.Step2"] = "Détection des écrans...";
                _t["Startup.Step3"] = "Application de la résolution et du taux de rafraîchissement...";
                _t["Startup.Step4"] = "Lecture de la disposition...";
                _t["Startup.Step5"] = "Application de la disposition...";
                _t["Startup.Step4b"] = "Évaluation des règles ForceLeft/Right...";
                _t["Startup.Step4c"] = "Calcul des positions des écrans...";
                _t["Startup.Step4d"] = "Positionnement des écrans...";
                _t["Startup.Step7"] = "Application des paramètres du moniteur...";
                _t["Startup.Step8"] = "Définition du moniteur principal...";
                _t["Startup.Step9"] = "Terminé.";

                // ----------------------------
                // UI: Main
                // ----------------------------
                _t["UI.Brightness"] = "Luminosité";
                _t["UI.Contrast"] = "Contraste";
                _t["UI.SyncMonitors"] = "Synchroniser Moniteur";
                _t["UI.SyncBnC"] = "Synchroniser Luminosité et Contraste";
                _t["UI.Reset"] = "Réinitialiser";
                _t["UI.FactoryReset.Title"] = "Réinitialiser la configuration de MivoTec";
                // The French message ends in "Continuer ?" with a space before the question mark.
                // That space is part of the stored text, and T returns it unchanged.
                _t["UI.FactoryReset.Message"] = "Cette opération rétablira les paramètres à la configuration initiale du premier démarrage.\n\n• Le fichier de configuration sera écrasé avec les valeurs par défaut\n• Vos paramètres actuels seront perdus\n\nContinuer ?";

                // ----------------------------
                // UI: Arrange / Display Layout
                // ----------------------------
                _t["UI.ArrangeTitle"] = "Configurer les paramètres d'affichage";
                _t["UI.ArrangeSubtitle"] = "Utilisez les curseurs pour modifier les paramètres";
                // "Details & adjustments" keeps the ampersand in French and in every other case,
                // while Startup.Step3 spells its conjunction out. Each key's text is chosen on its
                // own.
                _t["UI.DetailsAdjustments"] = "Détails & ajustements";
                _t["UI.WindowsDisplaySettings"] = "Paramètres d'affichage Windows";
                _t["UI.MonitorLayout"] = "Disposition des écrans";
                _t["UI.ChooseAlignment"] = "Choisir un préréglage d’alignement";
                _t["UI.LaptopLeft"] = "Portable à gauche";
                _t["UI.LaptopCenter"] = "Portable au centre";
                _t["UI.LaptopRight"] = "Portable à droite";
                _t["UI.FreeConfig"] = "Configuration libre";
                _t["UI.Alignment"] = "Alignement vertical";
                _t["UI.AlignTop"] = "Haut";
                _t["UI.AlignCenter"] = "Centre";
                _t["UI.AlignBottom"] = "Bas";
                _t["UI.ReverseDisplays"] = "Inverser les écrans externes";
                _t["UI.PrimaryMonitor"] = "Écran principal";
                _t["UI.ChoosePrimary"] = "Moniteur principal actuel";
                _t["UI.RefreshUI"] = "Actualiser les informations du moniteur";
                _t["UI.SetAsDefaultValues"] = "Définir comme valeurs par défaut";

                _t["UI.SaveScope.Title"] = "Enregistrer les paramètres";
                _t["UI.SaveScope.Message"] = "Pour qui souhaitez-vous enregistrer ces valeurs de luminosité et de contraste par défaut ?";
                _t["UI.SaveScope.AllMonitors"] = "Tous les moniteurs";
                _t["UI.SaveScope.ThisModel"] = "Ce modèle";
                _t["UI.SaveScope.ThisMonitor"] = "Ce moniteur";
                _t["UI.SaveScope.Disregard"] = "Ignorer";
                _t["UI.SaveScope.OnClose.Title"] = "Modifications non sauvegardées";
                _t["UI.SaveScope.OnClose.Message"] = "Vous avez modifié la luminosité ou le contraste. Sauvegarder comme valeurs par défaut avant de fermer ?";
                _t["UI.FirmwareUpgradeAvailable"] = "Une mise à jour du firmware est disponible pour ce moniteur.";
                _t["UI.FirmwareUpToDate"] = "Ce moniteur dispose déjà de la version de firmware requise.";
                _t["UI.FirmwareUpdate"] = "Mettre à jour";

                // ----------------------------
                // Tooltips
                // ----------------------------
                _t["TT.Minimize"] = "Réduire";
                _t["TT.Close"] = "Fermer";
                _t["TT.AdjustBrightness"] = "Ajustez la luminosité du moniteur affiché ci-dessus.";
                _t["TT.AdjustContrast"] = "Ajustez le contraste du moniteur affiché ci-dessus.";

                _t["TT.SetDefaultsLeft"] = "Définissez les valeurs par défaut pour votre moniteur de gauche.";
                _t["TT.SetDefaultsRight"] = "Définissez les valeurs par défaut pour votre moniteur de droite.";

                _t["TT.SyncBnC"] = "Définissez la luminosité et le contraste sur la même valeur à l’aide d’un seul curseur.";
                _t["TT.SyncMonitors"] = "Synchronisez les deux moniteurs afin qu’ils utilisent les mêmes valeurs.";
                
                // The French tooltips carry the singular-or-plural form "du/des moniteur(s)
                // externe(s)" as literal text. No count is passed and nothing is computed.
                _t["TT.PresetLaptopLeft"] = "Sélectionnez ce préréglage pour positionner l’écran du laptop à gauche du/des moniteur(s) externe(s).";
                _t["TT.PresetLaptopCenter"] = "Sélectionnez ce préréglage pour centrer l’écran du laptop sous le/les moniteur(s) externe(s).";
                _t["TT.PresetLaptopRight"] = "Sélectionnez ce préréglage pour positionner l’écran du laptop à droite du/des moniteur(s) externe(s).";
                _t["TT.PresetFree"] = "Appliquez ce préréglage pour aligner les écrans via les paramètres d’affichage intégrés de Windows 11.";
                _t["TT.AlignBottom"] = "Assurez-vous que tous les moniteurs sont alignés en bas sur l’écran ayant la plus grande résolution verticale.";
                _t["TT.ReverseExternal"] = "Inverse l’ordre des moniteurs externes lorsque l’écran principal est positionné à droite.";
                
                _t["TT.WindowsDisplaySettings"] = "Paramètres d’affichage Windows";
                _t["TT.RefreshMonitors"] = "Actualisez les informations des moniteurs affichées ci-dessus.";
                _t["TT.DarkMode"] = "Utilisez cette option pour afficher l’application en mode sombre.";
                _t["TT.Reset"] = "Réinitialiser la luminosité et le contraste aux valeurs par défaut de l’application";
                _t["TT.OK"] = "Enregistrer et appliquer l’alignement des moniteurs externes";
                _t["TT.AlignTop"] = "Aligner tous les moniteurs verticalement en haut.";
                _t["TT.AlignCenter"] = "Aligner tous les moniteurs verticalement au centre.";
                _t["TT.AlignBottom"] = "Aligner tous les moniteurs verticalement en bas.";
                _t["TT.ReverseExternal"] = "Inverser la position des moniteurs externes (gauche ↔ droite).";
                // ----------------------------
                // Status
                // ----------------------------
                _t["Side.Left"] = "gauche";
                _t["Side.Right"] = "droite";

                _t["Status.Initializing"] = "Initialisation...";
                _t["Status.CheckingProjectionMode"] = "Vérification du mode de projection...";
                _t["Status.CheckingCurrentLayout"] = "Vérification de la disposition actuelle...";
                _t["Status.SavingLayout"] = "Enregistrement de la disposition...";
                _t["Status.ApplyingLayout"] = "Application de la disposition...";
                _t["Status.Ready"] = "Prêt.";
                _t["Status.UIRefreshed"] = "UX/UI actualisée...";
                _t["Status.LayoutAppliedSuccessfully"] = "Disposition appliquée avec succès.";
                _t["Status.LayoutAppliedAndVerified"] = "Disposition appliquée et vérifiée.";
                _t["Status.LayoutVerificationFailed"] = "Échec de la vérification de la disposition.";
                _t["Status.BusyInitializing"] = "Initialisation en cours.";
                _t["Status.IniPathNotSet"] = "Chemin INI non défini.";
                _t["Status.RefreshingUi"] = "Actualisation de l’interface...";
                _t["Status.RefreshingMonitorInfo"] = "Actualisation des informations du moniteur...";
                
                _t["Status.DefaultsSaved"] = "Valeurs par défaut enregistrées pour les nouveaux écrans {0} (depuis {1}).";
                // TF("Status.DefaultsSavedNoSide", "Monitor A") gives "Valeurs par défaut
                // enregistrées pour les nouveaux écrans (depuis Monitor A).".
                _t["Status.DefaultsSavedNoSide"] = "Valeurs par défaut enregistrées pour les nouveaux écrans (depuis {0}).";
                _t["Status.DefaultsCopyToM2Ok"] = "Valeurs par défaut enregistrées et copiées vers Moniteur 2.";
                _t["Status.DefaultsCopyToM2Fail"] = "Valeurs par défaut enregistrées pour Moniteur 1, échec de copie vers Moniteur 2.";
                _t["Status.DefaultsSaveFailed"] = "Échec de l’enregistrement des valeurs par défaut.";
                // A space precedes each colon here, unlike the English template. The indices {0}
                // to {5} are unchanged, so the same six arguments fit.
                _t["Msg.DefaultsSet"] = "Les valeurs par défaut pour les nouveaux écrans {0} ont été définies à partir de :\n\n{1}\n\n{2} : {3}\n{4} : {5}";
                // The no-side French message keeps the space before each colon.
                // TF("Msg.DefaultsSetNoSide", "Monitor A", "Luminosité", 70, "Contraste", 50) ends
                // with the lines "Luminosité : 70" and "Contraste : 50".
                _t["Msg.DefaultsSetNoSide"] = "Les valeurs par défaut pour les nouveaux écrans ont été définies à partir de :\n\n{0}\n\n{1} : {2}\n{3} : {4}";
                break;

            // ========================
            // SPANISH
            // ========================
            case "ES":
                // Startup / Engine
                _t["Startup.Starting"] = "Iniciando...";
                // Reached for "ES" and "ES-ES".
                _t["Startup.LoadingConfiguration"] = "Cargando la configuración...";
                _t["Startup.EngineMode"] = "Modo motor...";
                _t["Startup.Finalizing"] = "Finalizando...";
                _t["Startup.Done"] = "Listo.";
                _t["Startup.Failed"] = "Fallido.";
                
                // UI
                _t["UI.StatusPrefix"] = "Estado: {0}";

                // Startup Steps
                _t["Startup.Step0"] = "Aplicando el idioma...";
                // With Spanish active, TF("UI.StatusPrefix", T("Startup.Failed")) gives "Estado:
                // Fallido.", since the Spanish prefix template keeps the single {0}.
                _t["Startup.Step1"] = "Comprobando el modo de proyección...";
                _t["Startup.Step2"] = "Detectando pantallas...";
                _t["Startup.Step3"] = "Aplicando resolución y frecuencia de actualización...";
                _t["Startup.Step4"] = "Leyendo disposición...";
                _t["Startup.Step5"] = "Aplicando disposición...";
                _t["Startup.Step4b"] = "Evaluando reglas ForceLeft/Right...";
                _t["Startup.Step4c"] = "Calculando posiciones de pantalla...";
                _t["Startup.Step4d"] = "Posicionando pantallas...";
                _t["Startup.Step7"] = "Aplicando configuración del monitor...";
                _t["Startup.Step8"] = "Estableciendo monitor principal...";
                _t["Startup.Step9"] = "Listo.";

                // ----------------------------
                // UI: Main
                // ----------------------------
                _t["UI.Brightness"] = "Brillo";
                _t["UI.Contrast"] = "Contraste";
                _t["UI.SyncMonitors"] = "Sincronizar monitores";
                _t["UI.SyncBnC"] = "Sincronizar Brillo y Contraste";
                _t["UI.Reset"] = "Restablecer";
                _t["UI.FactoryReset.Title"] = "Restablecer la configuración de MivoTec";
                _t["UI.FactoryReset.Message"] = "Esto restaurará la configuración al estado inicial del primer inicio.\n\n• El archivo de configuración se sobrescribirá con los valores predeterminados\n• Se perderán sus configuraciones actuales\n\n¿Continuar?";

                // ----------------------------
                // UI: Arrange / Display Layout
                // ----------------------------
                _t["UI.ArrangeTitle"] = "Configurar la configuración de pantalla";
                _t["UI.ArrangeSubtitle"] = "Usa los deslizadores para cambiar la configuración";
                _t["UI.DetailsAdjustments"] = "Detalles & ajustes";
                _t["UI.WindowsDisplaySettings"] = "Configuración de pantalla de Windows";
                _t["UI.MonitorLayout"] = "Distribución de monitores";
                _t["UI.ChooseAlignment"] = "Elige un ajuste de alineación";
                _t["UI.LaptopLeft"] = "Portátil a la izquierda";
                _t["UI.LaptopCenter"] = "Portátil en el centro";
                _t["UI.LaptopRight"] = "Portátil a la derecha";
                _t["UI.FreeConfig"] = "Configuración libre";
                _t["UI.Alignment"] = "Alineación vertical";
                _t["UI.AlignTop"] = "Arriba";
                _t["UI.AlignCenter"] = "Centro";
                _t["UI.AlignBottom"] = "Abajo";
                _t["UI.ReverseDisplays"] = "Invertir pantallas";
                _t["UI.PrimaryMonitor"] = "Monitor principal";
                _t["UI.ChoosePrimary"] = "Monitor principal actual";
                _t["UI.RefreshUI"] = "Actualizar información del monitor";
                _t["UI.SetAsDefaultValues"] = "Establecer como valores predeterminados";

                _t["UI.SaveScope.Title"] = "Guardar configuración";
                _t["UI.SaveScope.Message"] = "¿Para quién desea guardar estos valores de brillo y contraste como predeterminados?";
                _t["UI.SaveScope.AllMonitors"] = "Todos los monitores";
                _t["UI.SaveScope.ThisModel"] = "Este modelo";
                _t["UI.SaveScope.ThisMonitor"] = "Este monitor";
                _t["UI.SaveScope.Disregard"] = "Ignorar";
                _t["UI.SaveScope.OnClose.Title"] = "Cambios no guardados";
                _t["UI.SaveScope.OnClose.Message"] = "Ha ajustado el brillo o el contraste. ¿Desea guardarlos como valores predeterminados antes de cerrar?";
                _t["UI.FirmwareUpgradeAvailable"] = "Hay una actualización de firmware disponible para este monitor.";
                _t["UI.FirmwareUpToDate"] = "Este monitor ya tiene la versión de firmware requerida.";
                _t["UI.FirmwareUpdate"] = "Actualizar";

                // ----------------------------
                // Tooltips
                // ----------------------------
                _t["TT.Minimize"] = "Minimizar";
                _t["TT.Close"] = "Cerrar";
                _t["TT.AdjustBrightness"] = "Ajuste el brillo del monitor mostrado arriba.";
                _t["TT.AdjustContrast"] = "Ajuste el contraste del monitor mostrado arriba.";

                _t["TT.SetDefaultsLeft"] = "Establezca los valores predeterminados para su monitor izquierdo.";
                _t["TT.SetDefaultsRight"] = "Establezca los valores predeterminados para su monitor derecho.";

                _t["TT.SyncBnC"] = "Ajuste el brillo y el contraste al mismo valor usando un solo control deslizante.";
                _t["TT.SyncMonitors"] = "Sincronice ambos monitores para que utilicen los mismos valores.";
                
                // Spanish writes the singular-or-plural form as "del/de los monitor(es)
                // externo(s)". As in the other languages, this is fixed text with no count slot.
                _t["TT.PresetLaptopLeft"] = "Seleccione este ajuste preestablecido para colocar la pantalla del portátil a la izquierda del/de los monitor(es) externo(s).";
                _t["TT.PresetLaptopCenter"] = "Seleccione este ajuste preestablecido para centrar la pantalla del portátil debajo del/de los monitor(es) externo(s).";
                _t["TT.PresetLaptopRight"] = "Seleccione este ajuste preestablecido para colocar la pantalla del portátil a la derecha del/de los monitor(es) externo(s).";
                _t["TT.PresetFree"] = "Aplique este ajuste preestablecido para alinear las pantallas mediante la configuración de pantalla integrada de Windows 11.";
                _t["TT.AlignBottom"] = "Asegúrese de que todos los monitores estén alineados en la parte inferior con la pantalla que tenga la mayor resolución vertical.";
                _t["TT.ReverseExternal"] = "Invierte el orden de los monitores externos cuando la pantalla principal está situada a la derecha.";
                
                _t["TT.WindowsDisplaySettings"] = "Configuración de pantalla de Windows";
                _t["TT.RefreshMonitors"] = "Actualice la información del monitor mostrada arriba.";
                _t["TT.DarkMode"] = "Use esta opción para mostrar la aplicación en modo oscuro.";
                _t["TT.Reset"] = "Restablecer brillo y contraste a los valores predeterminados de la aplicación";
                _t["TT.OK"] = "Guardar y aplicar la alineación de los monitores externos";
                _t["TT.AlignTop"] = "Alinear todos los monitores verticalmente en la parte superior.";
                _t["TT.AlignCenter"] = "Alinear todos los monitores verticalmente en el centro.";
                _t["TT.AlignBottom"] = "Alinear todos los monitores verticalmente en la parte inferior.";
                _t["TT.ReverseExternal"] = "Invertir la posición de los monitores externos (izquierda ↔ derecha).";
                // ----------------------------
                // Status
                // ----------------------------
                _t["Side.Left"] = "izquierdos";
                _t["Side.Right"] = "derechos";

                // Status.Initializing reads "Iniciando..." here, the same text as Startup.Starting
                // in this case. The keys stay separate, so changing one leaves the other as is.
                _t["Status.Initializing"] = "Iniciando...";
                _t["Status.CheckingProjectionMode"] = "Comprobando el modo de proyección...";
                _t["Status.CheckingCurrentLayout"] = "Comprobando el diseño actual...";
                _t["Status.SavingLayout"] = "Guardando el diseño...";
                _t["Status.ApplyingLayout"] = "Aplicando el diseño...";
                _t["Status.Ready"] = "Listo.";
                _t["Status.UIRefreshed"] = "UX/UI actualizada...";
                _t["Status.LayoutAppliedSuccessfully"] = "Diseño aplicado correctamente.";
                _t["Status.LayoutAppliedAndVerified"] = "Diseño aplicado y verificado.";
                _t["Status.LayoutVerificationFailed"] = "La verificación del diseño falló.";
                _t["Status.BusyInitializing"] = "Inicializando.";
                _t["Status.IniPathNotSet"] = "La ruta del INI no está configurada.";
                _t["Status.RefreshingUi"] = "Actualizando la interfaz...";
                _t["Status.RefreshingMonitorInfo"] = "Actualizando información del monitor...";
                
                // The side word follows the noun here. With Side.Left this reads "...para los
                // nuevos monitores izquierdos (desde Monitor A)." Only the slot's place in the
                // template moves, so callers keep the English argument order.
                _t["Status.DefaultsSaved"] = "Valores predeterminados guardados para los nuevos monitores {0} (desde {1}).";
                // TF("Status.DefaultsSavedNoSide", "Monitor B") gives "Valores predeterminados
                // guardados para los nuevos monitores (desde Monitor B).".
                _t["Status.DefaultsSavedNoSide"] = "Valores predeterminados guardados para los nuevos monitores (desde {0}).";
                _t["Status.DefaultsCopyToM2Ok"] = "Valores predeterminados guardados y copiados al Monitor 2.";
                _t["Status.DefaultsCopyToM2Fail"] = "Valores predeterminados guardados para Monitor 1, pero falló la copia al Monitor 2.";
                _t["Status.DefaultsSaveFailed"] = "No se pudieron guardar los valores predeterminados.";
                _t["Msg.DefaultsSet"] = "Los valores predeterminados para los nuevos monitores {0} se establecieron desde:\n\n{1}\n\n{2}: {3}\n{4}: {5}";
                _t["Msg.DefaultsSetNoSide"] = "Los valores predeterminados para los nuevos monitores se establecieron desde:\n\n{0}\n\n{1}: {2}\n{3}: {4}";
                break;

            // ========================
            // ITALIAN
            // ========================
            case "IT":
                // Startup / Engine
                _t["Startup.Starting"] = "Avvio...";
                // Reached for "IT" and "IT-IT". ToUpperInvariant in Normalize keeps "it" reaching
                // this case under a Turkish culture.
                _t["Startup.LoadingConfiguration"] = "Caricamento della configurazione...";
                // Italian keeps "engine" in lower case inside "Modalità engine". The text is
                // stored and returned exactly as written.
                _t["Startup.EngineMode"] = "Modalità engine...";
                _t["Startup.Finalizing"] = "Finalizzazione...";
                _t["Startup.Done"] = "Completato.";
                _t["Startup.Failed"] = "Non riuscito.";
                
                // UI
                _t["UI.StatusPrefix"] = "Stato: {0}";

                // Startup Steps
                _t["Startup.Step0"] = "Applicazione della lingua...";
                // With Italian active, TF("UI.StatusPrefix", T("Startup.Failed")) gives "Stato:
                // Non riuscito.".
                _t["Startup.Step1"] = "Verifica della modalità di proiezione...";
                _t["Startup.Step2"] = "Rilevamento degli schermi...";
                _t["Startup.Step3"] = "Applicazione di risoluzione e frequenza di aggiornamento...";
                _t["Startup.Step4"] = "Lettura del layout...";
                _t["Startup.Step5"] = "Applicazione del layout...";
                _t["Startup.Step4b"] = "Valutazione delle regole ForceLeft/Right...";
                _t["Startup.Step4c"] = "Calcolo delle posizioni degli schermi...";
                _t["Startup.Step4d"] = "Posizionamento degli schermi...";
                _t["Startup.Step7"] = "Applicazione delle impostazioni del monitor...";
                _t["Startup.Step8"] = "Impostazione del monitor principale...";
                _t["Startup.Step9"] = "Fatto.";

                // ----------------------------
                // UI: Main
                // ----------------------------
                _t["UI.Brightness"] = "Luminosità";
                _t["UI.Contrast"] = "Contrasto";
                _t["UI.SyncMonitors"] = "Sincronizzare i monitor";
                _t["UI.SyncBnC"] = "Sincronizza Luminosità e Contrasto";
                _t["UI.Reset"] = "Ripristina";
                _t["UI.FactoryReset.Title"] = "Ripristina la configurazione di MivoTec";
                _t["UI.FactoryReset.Message"] = "Questa operazione ripristinerà le impostazioni alla configurazione iniziale del primo avvio.\n\n• Il file di configurazione verrà sovrascritto con i valori predefiniti\n• Le impostazioni attuali andranno perse\n\nContinuare?";

                // ----------------------------
                // UI: Arrange / Display Layout
                // ----------------------------
                _t["UI.ArrangeTitle"] = "Configura le impostazioni dello schermo";
                _t["UI.ArrangeSubtitle"] = "Usa i cursori per modificare le impostazioni";
                _t["UI.DetailsAdjustments"] = "Dettagli & regolazioni";
                _t["UI.WindowsDisplaySettings"] = "Impostazioni schermo di Windows";
                _t["UI.MonitorLayout"] = "Disposizione dei monitor";
                // Italian keeps the word "preset" in its labels and tooltips, as Dutch does in
                // "uitlijningspreset". The keys match the other languages exactly.
                _t["UI.ChooseAlignment"] = "Scegli un preset di allineamento";
                _t["UI.LaptopLeft"] = "Laptop a sinistra";
                _t["UI.LaptopCenter"] = "Laptop al centro";
                _t["UI.LaptopRight"] = "Laptop a destra";
                _t["UI.FreeConfig"] = "Configurazione libera";
                _t["UI.Alignment"] = "Allineamento verticale";
                _t["UI.AlignTop"] = "In alto";
                _t["UI.AlignCenter"] = "Centro";
                _t["UI.AlignBottom"] = "In basso";
                _t["UI.ReverseDisplays"] = "Invertire schermi";
                _t["UI.PrimaryMonitor"] = "Monitor principale";
                _t["UI.ChoosePrimary"] = "Monitor principale attuale";
                _t["UI.RefreshUI"] = "Aggiorna informazioni monitor";
                _t["UI.SetAsDefaultValues"] = "Imposta come valori predefiniti";

                _t["UI.SaveScope.Title"] = "Salva impostazioni";
                _t["UI.SaveScope.Message"] = "Per chi si desidera salvare questi valori di luminosità e contrasto come predefiniti?";
                _t["UI.SaveScope.AllMonitors"] = "Tutti i monitor";
                _t["UI.SaveScope.ThisModel"] = "Questo modello";
                _t["UI.SaveScope.ThisMonitor"] = "Questo monitor";
                _t["UI.SaveScope.Disregard"] = "Ignora";
                _t["UI.SaveScope.OnClose.Title"] = "Modifiche non salvate";
                _t["UI.SaveScope.OnClose.Message"] = "Hai regolato la luminosità o il contrasto. Salvarli come valori predefiniti prima di chiudere?";
                _t["UI.FirmwareUpgradeAvailable"] = "È disponibile un aggiornamento del firmware per questo monitor.";
                _t["UI.FirmwareUpToDate"] = "Questo monitor dispone già della versione firmware richiesta.";
                _t["UI.FirmwareUpdate"] = "Aggiorna";

                // ----------------------------
                // Tooltips
                // ----------------------------
                _t["TT.Minimize"] = "Riduci a icona";
                _t["TT.Close"] = "Chiudi";
                _t["TT.AdjustBrightness"] = "Regola la luminosità del monitor mostrato sopra.";
                _t["TT.AdjustContrast"] = "Regola il contrasto del monitor mostrato sopra.";

                _t["TT.SetDefaultsLeft"] = "Imposta i valori predefiniti per il monitor sinistro.";
                _t["TT.SetDefaultsRight"] = "Imposta i valori predefiniti per il monitor destro.";

                _t["TT.SyncBnC"] = "Imposta luminosità e contrasto sullo stesso valore usando un solo cursore.";
                _t["TT.SyncMonitors"] = "Sincronizza entrambi i monitor in modo che utilizzino gli stessi valori.";
                
                // Italian writes "del/dei monitor esterno/i" as its fixed singular-or-plural form,
                // with no count slot behind it.
                _t["TT.PresetLaptopLeft"] = "Seleziona questo preset per posizionare lo schermo del laptop a sinistra del/dei monitor esterno/i.";
                _t["TT.PresetLaptopCenter"] = "Seleziona questo preset per centrare lo schermo del laptop sotto il/i monitor esterno/i.";
                _t["TT.PresetLaptopRight"] = "Seleziona questo preset per posizionare lo schermo del laptop a destra del/dei monitor esterno/i.";
                _t["TT.PresetFree"] = "Applica questo preset per allineare gli schermi tramite le impostazioni di visualizzazione integrate di Windows 11.";
                _t["TT.AlignBottom"] = "Assicurati che tutti i monitor siano allineati in basso rispetto allo schermo con la maggiore risoluzione verticale.";
                _t["TT.ReverseExternal"] = "Inverte l’ordine dei monitor esterni quando lo schermo principale è posizionato a destra.";
                
                _t["TT.WindowsDisplaySettings"] = "Impostazioni schermo di Windows";
                _t["TT.RefreshMonitors"] = "Aggiorna le informazioni del monitor mostrate sopra.";
                _t["TT.DarkMode"] = "Usa questa opzione per visualizzare l’applicazione in modalità scura.";
                _t["TT.Reset"] = "Reimposta luminosità e contrasto ai valori predefiniti dell’applicazione";
                _t["TT.OK"] = "Salva e applica l’allineamento dei monitor esterni";
                _t["TT.AlignTop"] = "Allinea verticalmente tutti i monitor nella parte superiore.";
                _t["TT.AlignCenter"] = "Allinea verticalmente tutti i monitor al centro.";
                _t["TT.AlignBottom"] = "Allinea verticalmente tutti i monitor nella parte inferiore.";
                _t["TT.ReverseExternal"] = "Inverti la posizione dei monitor esterni (sinistra ↔ destra).";
                // ----------------------------
                // Status
                // ----------------------------
                _t["Side.Left"] = "sinistri";
                _t["Side.Right"] = "destri";

                _t["Status.Initializing"] = "Inizializzazione...";
                _t["Status.CheckingProjectionMode"] = "Controllo modalità di proiezione...";
                _t["Status.CheckingCurrentLayout"] = "Controllo layout attuale...";
                _t["Status.SavingLayout"] = "Salvataggio layout...";
                _t["Status.ApplyingLayout"] = "Applicazione layout...";
                _t["Status.Ready"] = "Pronto.";
                _t["Status.UIRefreshed"] = "UX/UI aggiornata...";
                _t["Status.LayoutAppliedSuccessfully"] = "Layout applicato correttamente.";
                _t["Status.LayoutAppliedAndVerified"] = "Layout applicato e verificato.";
                _t["Status.LayoutVerificationFailed"] = "Verifica layout non riuscita.";
                _t["Status.BusyInitializing"] = "Inizializzazione in corso.";
                _t["Status.IniPathNotSet"] = "Percorso INI non impostato.";
                _t["Status.RefreshingUi"] = "Aggiornamento interfaccia...";
                _t["Status.RefreshingMonitorInfo"] = "Aggiornamento informazioni del monitor...";
                
                // As in Spanish, {0} follows the noun. With Side.Left this gives "Valori
                // predefiniti salvati per i nuovi monitor sinistri (da Monitor A)."
                _t["Status.DefaultsSaved"] = "Valori predefiniti salvati per i nuovi monitor {0} (da {1}).";
                // TF("Status.DefaultsSavedNoSide", "Monitor B") gives "Valori predefiniti salvati
                // per i nuovi monitor (da Monitor B).".
                _t["Status.DefaultsSavedNoSide"] = "Valori predefiniti salvati per i nuovi monitor (da {0}).";
                _t["Status.DefaultsCopyToM2Ok"] = "Valori predefiniti salvati e copiati su Monitor 2.";
                _t["Status.DefaultsCopyToM2Fail"] = "Valori predefiniti salvati per Monitor 1, copia su Monitor 2 non riuscita.";
                _t["Status.DefaultsSaveFailed"] = "Impossibile salvare i valori predefiniti.";
                _t["Msg.DefaultsSet"] = "I valori predefiniti per i nuovi monitor {0} sono stati impostati da:\n\n{1}\n\n{2}: {3}\n{4}: {5}";
                _t["Msg.DefaultsSetNoSide"] = "I valori predefiniti per i nuovi monitor sono stati impostati da:\n\n{0}\n\n{1}: {2}\n{3}: {4}";
                break;

            // ========================
            // DUTCH
            // ========================
            case "NL":
                // Startup / Engine
                _t["Startup.Starting"] = "Starten...";
                // Reached for "NL", "NL-NL", "NL-BE" and "NL_BE", the only code accepted with an
                // underscore. Unlike the other cases, this one also sets
                // Status.PowerModeChangedReinit.
                _t["Startup.LoadingConfiguration"] = "Configuratie laden...";
                _t["Startup.EngineMode"] = "Engine-modus...";
                _t["Startup.Finalizing"] = "Afronden...";
                // "Gereed." serves Startup.Done, Startup.Step9 and Status.Ready in Dutch. The
                // three keys still hold three separate entries.
                _t["Startup.Done"] = "Gereed.";
                _t["Startup.Failed"] = "Mislukt.";
                
                // UI
                _t["UI.StatusPrefix"] = "Status: {0}";

                // Startup Steps
                _t["Startup.Step0"] = "Taal toepassen...";
                _t["Startup.Step1"] = "Projectiemodus controleren...";
                _t["Startup.Step2"] = "Schermen detecteren...";
                _t["Startup.Step3"] = "Resolutie en verversingsfrequentie toepassen...";
                _t["Startup.Step4"] = "Indeling lezen...";
                _t["Startup.Step5"] = "Indeling toepassen...";
                _t["Startup.Step4b"] = "ForceLeft/Right-regels evalueren...";
                _t["Startup.Step4c"] = "Schermposities berekenen...";
                _t["Startup.Step4d"] = "Schermen positioneren...";
                _t["Startup.Step7"] = "Monitorinstellingen toepassen...";
                _t["Startup.Step8"] = "Primaire monitor instellen...";
                _t["Startup.Step9"] = "Gereed.";

                // ----------------------------
                // UI: Main
                // ----------------------------
                _t["UI.Brightness"] = "Helderheid";
                // The Dutch word for contrast equals the English one. The line still writes the
                // key, replacing "Contrast" with an identical string, so T gives the same result
                // either way. UI.Reset below works the same with "Reset".
                _t["UI.Contrast"] = "Contrast";
                _t["UI.SyncMonitors"] = "Synchroniseer monitoren";
                _t["UI.SyncBnC"] = "Synchroniseer Helderheid en Contrast";
                _t["UI.Reset"] = "Reset";
                _t["UI.FactoryReset.Title"] = "MivoTec-configuratie resetten";
                _t["UI.FactoryReset.Message"] = "Hiermee worden de instellingen teruggezet naar de oorspronkelijke configuratie bij eerste gebruik.\n\n• Het configuratiebestand wordt overschreven met standaardwaarden\n• Uw huidige instellingen gaan verloren\n\nDoorgaan?";

                // ----------------------------
                // UI: Arrange / Display Layout
                // ----------------------------
                _t["UI.ArrangeTitle"] = "Beeldscherminstellingen configureren";
                _t["UI.ArrangeSubtitle"] = "Gebruik de schuifregelaars om de instellingen te wijzigen";
                _t["UI.DetailsAdjustments"] = "Details & aanpassingen";
                _t["UI.WindowsDisplaySettings"] = "Windows Beeldscherminstellingen";
                _t["UI.MonitorLayout"] = "Beeldschermindeling";
                _t["UI.ChooseAlignment"] = "Kies een uitlijningspreset";
                _t["UI.LaptopLeft"] = "Laptop links";
                _t["UI.LaptopCenter"] = "Laptop midden";
                _t["UI.LaptopRight"] = "Laptop rechts";
                _t["UI.FreeConfig"] = "Vrije configuratie";
                _t["UI.Alignment"] = "Verticale uitlijning";
                _t["UI.AlignTop"] = "Boven";
                _t["UI.AlignCenter"] = "Midden";
                _t["UI.AlignBottom"] = "Onder";
                _t["UI.ReverseDisplays"] = "Externe beeldschermen omdraaien";
                _t["UI.PrimaryMonitor"] = "Hoofdscherm";
                _t["UI.ChoosePrimary"] = "Huidige primaire monitor";
                _t["UI.RefreshUI"] = "Scherminformatie actualiseren";
                _t["UI.SetAsDefaultValues"] = "Instellen als standaardwaarden";

                _t["UI.SaveScope.Title"] = "Instellingen opslaan";
                _t["UI.SaveScope.Message"] = "Voor wie wilt u deze helderheids- en contrastwaarden als standaard opslaan?";
                _t["UI.SaveScope.AllMonitors"] = "Alle monitoren";
                _t["UI.SaveScope.ThisModel"] = "Dit model";
                _t["UI.SaveScope.ThisMonitor"] = "Deze monitor";
                _t["UI.SaveScope.Disregard"] = "Annuleren";
                _t["UI.SaveScope.OnClose.Title"] = "Niet-opgeslagen wijzigingen";
                _t["UI.SaveScope.OnClose.Message"] = "U heeft helderheid of contrast aangepast. Opslaan als standaardwaarden voordat u sluit?";
                _t["UI.FirmwareUpgradeAvailable"] = "Er is een firmware-upgrade beschikbaar voor deze monitor.";
                _t["UI.FirmwareUpToDate"] = "Deze monitor heeft al de vereiste firmwareversie.";
                _t["UI.FirmwareUpdate"] = "Bijwerken";

                // ----------------------------
                // Tooltips
                // ----------------------------
                _t["TT.Minimize"] = "Minimaliseren";
                _t["TT.Close"] = "Sluiten";
                _t["TT.AdjustBrightness"] = "Pas de helderheid aan van de monitor die hierboven wordt weergegeven.";
                _t["TT.AdjustContrast"] = "Pas het contrast aan van de monitor die hierboven wordt weergegeven.";

                _t["TT.SetDefaultsLeft"] = "Stel de standaardwaarden in voor je linker monitor.";
                _t["TT.SetDefaultsRight"] = "Stel de standaardwaarden in voor je rechter monitor.";

                _t["TT.SyncBnC"] = "Stel helderheid en contrast in op dezelfde waarde met één schuifregelaar.";
                _t["TT.SyncMonitors"] = "Synchroniseer beide monitoren zodat ze dezelfde waarden gebruiken.";
                
                _t["TT.PresetLaptopLeft"] = "Selecteer deze preset om het laptopscherm links van de externe monitor(en) te positioneren.";
                _t["TT.PresetLaptopCenter"] = "Selecteer deze preset om het laptopscherm onder de externe monitor(en) te centreren.";
                _t["TT.PresetLaptopRight"] = "Selecteer deze preset om het laptopscherm rechts van de externe monitor(en) te positioneren.";
                _t["TT.PresetFree"] = "Pas deze preset toe om beeldschermen uit te lijnen via de ingebouwde Beeldscherminstellingen van Windows 11.";
                _t["TT.AlignBottom"] = "Zorg ervoor dat alle monitoren onderaan worden uitgelijnd op het scherm met de hoogste verticale resolutie.";
                _t["TT.ReverseExternal"] = "Keert de externe monitoren om wanneer het hoofdscherm rechts is gepositioneerd.";
                
                _t["TT.WindowsDisplaySettings"] = "Windows Beeldscherminstellingen";
                _t["TT.RefreshMonitors"] = "Ververs de monitorinformatie die hierboven wordt weergegeven.";
                _t["TT.DarkMode"] = "Gebruik deze optie om de applicatie in de donkere modus weer te geven.";
                _t["TT.Reset"] = "Helderheid en contrast terugzetten naar de standaardwaarden van de applicatie";
                _t["TT.OK"] = "Uitlijning van de externe monitoren opslaan en toepassen";
                _t["TT.AlignTop"] = "Alle monitoren bovenaan verticaal uitlijnen.";
                _t["TT.AlignCenter"] = "Alle monitoren verticaal in het midden uitlijnen.";
                _t["TT.AlignBottom"] = "Alle monitoren onderaan verticaal uitlijnen.";
                _t["TT.ReverseExternal"] = "De positie van de externe monitoren omkeren (links ↔ rechts).";
                // ----------------------------
                // Status
                // ----------------------------
                _t["Side.Left"] = "linker";
                _t["Side.Right"] = "rechter";

                _t["Status.Initializing"] = "Initialiseren...";
                _t["Status.CheckingProjectionMode"] = "Projectiemodus controleren...";
                _t["Status.CheckingCurrentLayout"] = "Huidige layout controleren...";
                _t["Status.SavingLayout"] = "Indeling opslaan...";
                _t["Status.ApplyingLayout"] = "Indeling toepassen...";
                _t["Status.Ready"] = "Gereed.";
                _t["Status.UIRefreshed"] = "UX/UI vernieuwd...";
                _t["Status.LayoutAppliedSuccessfully"] = "Indeling succesvol toegepast.";
                _t["Status.LayoutAppliedAndVerified"] = "Indeling toegepast en gecontroleerd.";
                _t["Status.LayoutVerificationFailed"] = "Indelingcontrole mislukt.";
                _t["Status.BusyInitializing"] = "Bezig met initialiseren.";
                _t["Status.IniPathNotSet"] = "INI-pad is niet ingesteld.";
                _t["Status.RefreshingUi"] = "Gebruikersinterface wordt ververst...";
                _t["Status.RefreshingMonitorInfo"] = "Monitorinformatie vernieuwen...";
                _t["Status.PowerModeChangedReinit"] = "Energie\u00ADmodus gewijzigd. Opnieuw initialiseren...";
                
                _t["Status.DefaultsSaved"] = "Standaardwaarden opgeslagen voor nieuwe {0} monitoren (van {1}).";
                // TF("Status.DefaultsSavedNoSide", "Monitor A") gives "Standaardwaarden opgeslagen
                // voor nieuwe monitoren (van Monitor A).".
                _t["Status.DefaultsSavedNoSide"] = "Standaardwaarden opgeslagen voor nieuwe monitoren (van {0}).";
                _t["Status.DefaultsCopyToM2Ok"] = "Standaardwaarden opgeslagen en gekopieerd naar Monitor 2.";
                _t["Status.DefaultsCopyToM2Fail"] = "Standaardwaarden voor Monitor 1 opgeslagen, maar kopiëren naar Monitor 2 mislukt.";
                _t["Status.DefaultsSaveFailed"] = "Opslaan van standaardwaarden is mislukt.";
                _t["Msg.DefaultsSet"] = "Standaardwaarden voor nieuwe {0} monitoren zijn overgenomen van:\n\n{1}\n\n{2}: {3}\n{4}: {5}";
                _t["Msg.DefaultsSetNoSide"] = "Standaardwaarden voor nieuwe monitoren zijn overgenomen van:\n\n{0}\n\n{1}: {2}\n{3}: {4}";
                break;

            // ========================
            // DANISH
            // ========================
            case "DK":
                // Startup / Engine
                _t["Startup.Starting"] = "Starter...";
                // Reached for "DK", "DA" and "DA-DK". Current then reads "DK", never "DA".
                _t["Startup.LoadingConfiguration"] = "Indlæser konfiguration...";
                _t["Startup.EngineMode"] = "Engine-tilstand...";
                _t["Startup.Finalizing"] = "Færdiggør...";
                _t["Startup.Done"] = "Færdig.";
                _t["Startup.Failed"] = "Mislykkedes.";
                
                // UI
                _t["UI.StatusPrefix"] = "Status: {0}";

                // Startup Steps
                _t["Startup.Step0"] = "Anvender sprog...";
                _t["Startup.Step1"] = "Kontrollerer projektionsmodus...";
                _t["Startup.Step2"] = "Registrerer skærme...";
                _t["Startup.Step3"] = "Anvender opløsning og opdateringshastighed...";
                _t["Startup.Step4"] = "Læser layout...";
                _t["Startup.Step5"] = "Anvender layout...";
                _t["Startup.Step4b"] = "Evaluerer ForceLeft/Right-regler...";
                _t["Startup.Step4c"] = "Beregner skærmpositioner...";
                _t["Startup.Step4d"] = "Placerer skærme...";
                _t["Startup.Step7"] = "Anvender skærmindstillinger...";
                _t["Startup.Step8"] = "Angiver primær skærm...";
                _t["Startup.Step9"] = "Færdig.";

                // ----------------------------
                // UI: Main
                // ----------------------------
                _t["UI.Brightness"] = "Lysstyrke";
                // Danish and Norwegian share several words, "Lysstyrke" and "Kontrast" among them,
                // but each case writes its own lines. Normalize sends DA to DK and NB or NN to NO,
                // never one to the other.
                _t["UI.Contrast"] = "Kontrast";
                _t["UI.SyncMonitors"] = "Synkroniser skærme";
                _t["UI.SyncBnC"] = "Synkroniser lysstyrke og kontrast";
                _t["UI.Reset"] = "Nulstil";
                _t["UI.FactoryReset.Title"] = "Nulstil MivoTec-konfiguration";
                _t["UI.FactoryReset.Message"] = "Dette vil gendanne indstillingerne til den oprindelige førstegangs-konfiguration.\n\n• Konfigurationsfilen vil blive overskrevet med standardværdier\n• Dine nuværende indstillinger vil gå tabt\n\nFortsætte?";

                // ----------------------------
                // UI: Arrange / Display Layout
                // ----------------------------
                _t["UI.ArrangeTitle"] = "Konfigurer skærmindstillinger";
                _t["UI.ArrangeSubtitle"] = "Brug skyderne til at ændre indstillingerne";
                _t["UI.DetailsAdjustments"] = "Detaljer & justeringer";
                _t["UI.WindowsDisplaySettings"] = "Windows skærmindstillinger";
                _t["UI.MonitorLayout"] = "Skærmlayout";
                _t["UI.ChooseAlignment"] = "Vælg en justeringsforudindstilling";
                _t["UI.LaptopLeft"] = "Laptop til venstre";
                _t["UI.LaptopCenter"] = "Laptop i midten";
                _t["UI.LaptopRight"] = "Laptop til højre";
                _t["UI.FreeConfig"] = "Fri konfiguration";
                _t["UI.Alignment"] = "Lodret justering";
                _t["UI.AlignTop"] = "Øverst";
                _t["UI.AlignCenter"] = "Midten";
                _t["UI.AlignBottom"] = "Nederst";
                _t["UI.ReverseDisplays"] = "Vend skærme";
                _t["UI.PrimaryMonitor"] = "Primær skærm";
                _t["UI.ChoosePrimary"] = "Aktuel primær skærm";
                _t["UI.RefreshUI"] = "Opdater skærminformation";
                _t["UI.SetAsDefaultValues"] = "Angiv som standardværdier";

                _t["UI.SaveScope.Title"] = "Gem indstillinger";
                _t["UI.SaveScope.Message"] = "For hvem vil du gemme disse lysstyrke- og kontrastværdier som standard?";
                _t["UI.SaveScope.AllMonitors"] = "Alle skærme";
                _t["UI.SaveScope.ThisModel"] = "Denne model";
                _t["UI.SaveScope.ThisMonitor"] = "Denne skærm";
                _t["UI.SaveScope.Disregard"] = "Ignorer";
                _t["UI.SaveScope.OnClose.Title"] = "Ugemte ændringer";
                _t["UI.SaveScope.OnClose.Message"] = "Du har justeret lysstyrke eller kontrast. Gem som standardværdier inden lukning?";
                _t["UI.FirmwareUpgradeAvailable"] = "Der er en firmwareopdatering tilgængelig for denne skærm.";
                _t["UI.FirmwareUpToDate"] = "Denne skærm har allerede den krævede firmwareversion.";
                _t["UI.FirmwareUpdate"] = "Opdater";

                // ----------------------------
                // Tooltips
                // ----------------------------
                _t["TT.Minimize"] = "Minimer";
                _t["TT.Close"] = "Luk";
                _t["TT.AdjustBrightness"] = "Juster lysstyrken på skærmen vist ovenfor.";
                _t["TT.AdjustContrast"] = "Juster kontrasten på skærmen vist ovenfor.";

                _t["TT.SetDefaultsLeft"] = "Indstil standardværdierne for din venstre skærm.";
                _t["TT.SetDefaultsRight"] = "Indstil standardværdierne for din højre skærm.";

                _t["TT.SyncBnC"] = "Indstil lysstyrke og kontrast til den samme værdi ved hjælp af én skyder.";
                _t["TT.SyncMonitors"] = "Synkroniser begge skærme, så de bruger de samme værdier.";
                
                _t["TT.PresetLaptopLeft"] = "Vælg denne forudindstilling for at placere laptopskærmen til venstre for de eksterne skærme.";
                _t["TT.PresetLaptopCenter"] = "Vælg denne forudindstilling for at centrere laptopskærmen under de eksterne skærme.";
                _t["TT.PresetLaptopRight"] = "Vælg denne forudindstilling for at placere laptopskærmen til højre for de eksterne skærme.";
                _t["TT.PresetFree"] = "Anvend denne forudindstilling for at justere skærmene via Windows 11’s indbyggede skærmindstillinger.";
                _t["TT.AlignBottom"] = "Sørg for, at alle skærme er bundjusterede i forhold til skærmen med den største lodrette opløsning.";
                _t["TT.ReverseExternal"] = "Vender rækkefølgen af de eksterne skærme, når hovedskærmen er placeret til højre.";
                
                _t["TT.WindowsDisplaySettings"] = "Windows skærmindstillinger";
                _t["TT.RefreshMonitors"] = "Opdater skærmoplysningerne vist ovenfor.";
                _t["TT.DarkMode"] = "Brug denne indstilling til at vise applikationen i mørk tilstand.";
                _t["TT.Reset"] = "Nulstil lysstyrke og kontrast til applikationens standardværdier";
                _t["TT.OK"] = "Gem og anvend justeringen af de eksterne skærme";
                _t["TT.AlignTop"] = "Juster alle skærme lodret øverst.";
                _t["TT.AlignCenter"] = "Juster alle skærme lodret i midten.";
                _t["TT.AlignBottom"] = "Juster alle skærme lodret nederst.";
                _t["TT.ReverseExternal"] = "Omvend placeringen af de eksterne skærme (venstre ↔ højre).";
                // ----------------------------
                // Status
                // ----------------------------
                _t["Side.Left"] = "venstre";
                _t["Side.Right"] = "højre";

                _t["Status.Initializing"] = "Initialiserer...";
                _t["Status.CheckingProjectionMode"] = "Kontrollerer projiceringstilstand...";
                _t["Status.CheckingCurrentLayout"] = "Kontrollerer nuværende layout...";
                _t["Status.SavingLayout"] = "Gemmer layout...";
                _t["Status.ApplyingLayout"] = "Anvender layout...";
                _t["Status.Ready"] = "Klar.";
                _t["Status.UIRefreshed"] = "UX/UI opdateret...";
                _t["Status.LayoutAppliedSuccessfully"] = "Layout anvendt.";
                _t["Status.LayoutAppliedAndVerified"] = "Layout anvendt og verificeret.";
                _t["Status.LayoutVerificationFailed"] = "Layout-verificering mislykkedes.";
                _t["Status.BusyInitializing"] = "Initialiserer.";
                _t["Status.IniPathNotSet"] = "INI-sti er ikke sat.";
                _t["Status.RefreshingUi"] = "Opdaterer brugerfladen...";
                _t["Status.RefreshingMonitorInfo"] = "Opdaterer skærminformation...";
                
                _t["Status.DefaultsSaved"] = "Standardværdier gemt for nye {0} skærme (fra {1}).";
                _t["Status.DefaultsSavedNoSide"] = "Standardværdier gemt for nye skærme (fra {0}).";
                // Danish writes the monitor numbers as "Skærm 1" and "Skærm 2". They are words
                // inside the text, not slots, so translating them needs no change in what callers
                // pass to TF.
                _t["Status.DefaultsCopyToM2Ok"] = "Standardværdier gemt og kopieret til Skærm 2.";
                _t["Status.DefaultsCopyToM2Fail"] = "Standardværdier gemt for Skærm 1, men kopiering til Skærm 2 mislykkedes.";
                _t["Status.DefaultsSaveFailed"] = "Kunne ikke gemme standardværdier.";
                _t["Msg.DefaultsSet"] = "Standardværdier for nye {0} skærme blev sat ud fra:\n\n{1}\n\n{2}: {3}\n{4}: {5}";
                _t["Msg.DefaultsSetNoSide"] = "Standardværdier for nye skærme blev sat ud fra:\n\n{0}\n\n{1}: {2}\n{3}: {4}";
                break;

            // ========================
            // SWEDISH
            // ========================
            case "SE":
                // Startup / Engine
                _t["Startup.Starting"] = "Startar...";
                // Reached for "SE", "SV" and "SV-SE". Current then reads "SE".
                _t["Startup.LoadingConfiguration"] = "Läser in konfiguration...";
                _t["Startup.EngineMode"] = "Engine-läge...";
                _t["Startup.Finalizing"] = "Slutför...";
                // Startup.Done reads "Klart." and Startup.Step9 "Klar." in Swedish, another case
                // where the two separate keys carry different words.
                _t["Startup.Done"] = "Klart.";
                _t["Startup.Failed"] = "Misslyckades.";
                
                // UI
                _t["UI.StatusPrefix"] = "Status: {0}";

                // Startup Steps
                _t["Startup.Step0"] = "Tillämpar språk...";
                _t["Startup.Step1"] = "Kontrollerar projektionsläge...";
                _t["Startup.Step2"] = "Identifierar skärmar...";
                _t["Startup.Step3"] = "Tillämpar upplösning och uppdateringsfrekvens...";
                _t["Startup.Step4"] = "Läser layout...";
                _t["Startup.Step5"] = "Tillämpar layout...";
                _t["Startup.Step4b"] = "Utvärderar ForceLeft/Right-regler...";
                _t["Startup.Step4c"] = "Beräknar skärmpositioner...";
                _t["Startup.Step4d"] = "Placerar skärmar...";
                _t["Startup.Step7"] = "Tillämpar skärminställningar...";
                _t["Startup.Step8"] = "Ställer in primär skärm...";
                _t["Startup.Step9"] = "Klar.";

                // ----------------------------
                // UI: Main
                // ----------------------------
                _t["UI.Brightness"] = "Ljusstyrka";
                _t["UI.Contrast"] = "Kontrast";
                _t["UI.SyncMonitors"] = "Synkronisera skärmar";
                _t["UI.SyncBnC"] = "Synkronisera ljusstyrka och kontrast";
                _t["UI.Reset"] = "Återställ";
                _t["UI.FactoryReset.Title"] = "Återställ MivoTec-konfiguration";
                _t["UI.FactoryReset.Message"] = "Detta återställer inställningarna till den ursprungliga konfigurationen vid första start.\n\n• Konfigurationsfilen skrivs över med standardvärden\n• Dina nuvarande inställningar går förlorade\n\nFortsätta?";

                // ----------------------------
                // UI: Arrange / Display Layout
                // ----------------------------
                _t["UI.ArrangeTitle"] = "Konfigurera skärminställningar";
                _t["UI.ArrangeSubtitle"] = "Använd reglagen för att ändra inställningarna";
                _t["UI.DetailsAdjustments"] = "Detaljer & justeringar";
                _t["UI.WindowsDisplaySettings"] = "Windows skärminställningar";
                _t["UI.MonitorLayout"] = "Skärmlayout";
                _t["UI.ChooseAlignment"] = "Välj en justeringsförinställning";
                _t["UI.LaptopLeft"] = "Laptop till vänster";
                _t["UI.LaptopCenter"] = "Laptop i mitten";
                _t["UI.LaptopRight"] = "Laptop till höger";
                _t["UI.FreeConfig"] = "Fri konfiguration";
                _t["UI.Alignment"] = "Vertikal justering";
                // The Swedish alignment labels are "Ovan", "Mitten" and "Nedan". Only these three
                // keys change here; the tooltips TT.AlignTop to TT.AlignBottom carry their own
                // sentences.
                _t["UI.AlignTop"] = "Ovan";
                _t["UI.AlignCenter"] = "Mitten";
                _t["UI.AlignBottom"] = "Nedan";
                _t["UI.ReverseDisplays"] = "Vänd skärmar";
                _t["UI.PrimaryMonitor"] = "Primär skärm";
                _t["UI.ChoosePrimary"] = "Aktuell primär bildskärm";
                _t["UI.RefreshUI"] = "Uppdatera skärminformation";
                _t["UI.SetAsDefaultValues"] = "Ange som standardvärden";

                _t["UI.SaveScope.Title"] = "Spara inställningar";
                _t["UI.SaveScope.Message"] = "För vem vill du spara dessa ljusstyrke- och kontrastvärden som standard?";
                _t["UI.SaveScope.AllMonitors"] = "Alla bildskärmar";
                _t["UI.SaveScope.ThisModel"] = "Denna modell";
                _t["UI.SaveScope.ThisMonitor"] = "Denna bildskärm";
                _t["UI.SaveScope.Disregard"] = "Ignorera";
                _t["UI.SaveScope.OnClose.Title"] = "Osparade ändringar";
                _t["UI.SaveScope.OnClose.Message"] = "Du har justerat ljusstyrka eller kontrast. Spara som standardvärden innan du stänger?";
                _t["UI.FirmwareUpgradeAvailable"] = "En firmwareuppdatering är tillgänglig för denna bildskärm.";
                _t["UI.FirmwareUpToDate"] = "Denna bildskärm har redan den nödvändiga firmwareversionen.";
                _t["UI.FirmwareUpdate"] = "Uppdatera";

                // ----------------------------
                // Tooltips
                // ----------------------------
                _t["TT.Minimize"] = "Minimera";
                _t["TT.Close"] = "Stäng";
                _t["TT.AdjustBrightness"] = "Justera ljusstyrkan på skärmen som visas ovan.";
                _t["TT.AdjustContrast"] = "Justera kontrasten på skärmen som visas ovan.";

                _t["TT.SetDefaultsLeft"] = "Ställ in standardvärdena för din vänstra skärm.";
                _t["TT.SetDefaultsRight"] = "Ställ in standardvärdena för din högra skärm.";

                _t["TT.SyncBnC"] = "Ställ in ljusstyrka och kontrast till samma värde med en enda reglage.";
                _t["TT.SyncMonitors"] = "Synkronisera båda skärmarna så att de använder samma värden.";
                
                _t["TT.PresetLaptopLeft"] = "Välj denna förinställning för att placera laptops skärm till vänster om de externa skärmarna.";
                _t["TT.PresetLaptopCenter"] = "Välj denna förinställning för att centrera laptops skärm under de externa skärmarna.";
                _t["TT.PresetLaptopRight"] = "Välj denna förinställning för att placera laptops skärm till höger om de externa skärmarna.";
                _t["TT.PresetFree"] = "Använd denna förinställning för att justera skärmarna via Windows 11:s inbyggda bildskärmsinställningar.";
                _t["TT.AlignBottom"] = "Se till att alla skärmar är bottenjusterade mot skärmen med den högsta vertikala upplösningen.";
                _t["TT.ReverseExternal"] = "Vänder ordningen på de externa skärmarna när huvudskärmen är placerad till höger.";
                
                _t["TT.WindowsDisplaySettings"] = "Windows bildskärmsinställningar";
                _t["TT.RefreshMonitors"] = "Uppdatera skärminformationen som visas ovan.";
                _t["TT.DarkMode"] = "Använd detta alternativ för att visa applikationen i mörkt läge.";
                _t["TT.Reset"] = "Återställ ljusstyrka och kontrast till applikationens standardvärden";
                _t["TT.OK"] = "Spara och tillämpa justeringen av de externa skärmarna";
                _t["TT.AlignTop"] = "Justera alla skärmar vertikalt längst upp.";
                _t["TT.AlignCenter"] = "Justera alla skärmar vertikalt i mitten.";
                _t["TT.AlignBottom"] = "Justera alla skärmar vertikalt längst ned.";
                _t["TT.ReverseExternal"] = "Vänd positionen för de externa skärmarna (vänster ↔ höger).";
                // ----------------------------
                // Status
                // ----------------------------
                _t["Side.Left"] = "vänstra";
                _t["Side.Right"] = "högra";

                _t["Status.Initializing"] = "Initierar...";
                _t["Status.CheckingProjectionMode"] = "Kontrollerar projiceringsläge...";
                _t["Status.CheckingCurrentLayout"] = "Kontrollerar aktuellt layout...";
                _t["Status.SavingLayout"] = "Sparar layout...";
                _t["Status.ApplyingLayout"] = "Tillämpar layout...";
                _t["Status.Ready"] = "Klar.";
                _t["Status.UIRefreshed"] = "UX/UI uppdaterad...";
                _t["Status.LayoutAppliedSuccessfully"] = "Layout tillämpad.";
                _t["Status.LayoutAppliedAndVerified"] = "Layout tillämpad och verifierad.";
                _t["Status.LayoutVerificationFailed"] = "Layoutverifiering misslyckades.";
                _t["Status.BusyInitializing"] = "Initierar.";
                _t["Status.IniPathNotSet"] = "INI-sökväg är inte angiven.";
                _t["Status.RefreshingUi"] = "Uppdaterar användargränssnittet...";
                _t["Status.RefreshingMonitorInfo"] = "Uppdaterar monitorinformation...";
                
                _t["Status.DefaultsSaved"] = "Standardvärden sparade för nya {0} skärmar (från {1}).";
                _t["Status.DefaultsSavedNoSide"] = "Standardvärden sparade för nya skärmar (från {0}).";
                _t["Status.DefaultsCopyToM2Ok"] = "Standardvärden sparade och kopierade till Skärm 2.";
                _t["Status.DefaultsCopyToM2Fail"] = "Standardvärden sparade för Skärm 1, men kopiering till Skärm 2 misslyckades.";
                _t["Status.DefaultsSaveFailed"] = "Det gick inte att spara standardvärden.";
                // TF("Msg.DefaultsSet", "högra", "Monitor B", "Ljusstyrka", 70, "Kontrast", 50)
                // opens with "Standardvärden för nya högra skärmar sattes från:". The source and
                // the two value lines follow.
                _t["Msg.DefaultsSet"] = "Standardvärden för nya {0} skärmar sattes från:\n\n{1}\n\n{2}: {3}\n{4}: {5}";
                _t["Msg.DefaultsSetNoSide"] = "Standardvärden för nya skärmar sattes från:\n\n{0}\n\n{1}: {2}\n{3}: {4}";
                break;

            // ========================
            // NORWEGIAN
            // ========================
            case "NO":
                // Startup / Engine
                _t["Startup.Starting"] = "Starter...";
                // Reached for "NO", "NB", "NB-NO", "NN" and "NN-NO". Both Norwegian written forms
                // share this one set of texts, and Current reads "NO" for all of them.
                _t["Startup.LoadingConfiguration"] = "Laster inn konfigurasjon...";
                _t["Startup.EngineMode"] = "Engine-modus...";
                _t["Startup.Finalizing"] = "Fullfører...";
                _t["Startup.Done"] = "Ferdig.";
                _t["Startup.Failed"] = "Mislyktes.";
                
                // UI
                _t["UI.StatusPrefix"] = "Status: {0}";

                // Startup Steps
                _t["Startup.Step0"] = "Bruker språk...";
                _t["Startup.Step1"] = "Kontrollerer projeksjonsmodus...";
                _t["Startup.Step2"] = "Oppdager skjermer...";
                _t["Startup.Step3"] = "Bruker oppløsning og oppdateringsfrekvens...";
                _t["Startup.Step4"] = "Leser layout...";
                _t["Startup.Step5"] = "Bruker layout...";
                _t["Startup.Step4b"] = "Evaluerer ForceLeft/Right-regler...";
                _t["Startup.Step4c"] = "Beregner skjermposisjoner...";
                _t["Startup.Step4d"] = "Plasserer skjermer...";
                _t["Startup.Step7"] = "Bruker skjerminnstillinger...";
                _t["Startup.Step8"] = "Angir primærskjerm...";
                _t["Startup.Step9"] = "Ferdig.";

                // ----------------------------
                // UI: Main
                // ----------------------------
                _t["UI.Brightness"] = "Lysstyrke";
                _t["UI.Contrast"] = "Kontrast";
                _t["UI.SyncMonitors"] = "Synkroniser skjermer";
                _t["UI.SyncBnC"] = "Synkroniser lysstyrke og kontrast";
                _t["UI.Reset"] = "Tilbakestill";
                _t["UI.FactoryReset.Title"] = "Tilbakestill MivoTec-konfigurasjonen";
                _t["UI.FactoryReset.Message"] = "Dette vil gjenopprette innstillingene til den opprinnelige førstegangs-konfigurasjonen.\n\n• Konfigurasjonsfilen vil bli overskrevet med standardverdier\n• Dine nåværende innstillinger vil gå tapt\n\nFortsette?";

                // ----------------------------
                // UI: Arrange / Display Layout
                // ----------------------------
                _t["UI.ArrangeTitle"] = "Konfigurer skjerminnstillinger";
                _t["UI.ArrangeSubtitle"] = "Bruk skyveknappene for å endre innstillingene";
                _t["UI.DetailsAdjustments"] = "Detaljer & justeringer";
                _t["UI.WindowsDisplaySettings"] = "Windows skjerminnstillinger";
                _t["UI.MonitorLayout"] = "Skjermoppsett";
                _t["UI.ChooseAlignment"] = "Velg en justeringsforhåndsinnstilling";
                _t["UI.LaptopLeft"] = "Laptop til venstre";
                _t["UI.LaptopCenter"] = "Laptop i midten";
                _t["UI.LaptopRight"] = "Laptop til høyre";
                _t["UI.FreeConfig"] = "Fri konfigurasjon";
                _t["UI.Alignment"] = "Vertikal justering";
                _t["UI.AlignTop"] = "Øverst";
                _t["UI.AlignCenter"] = "Midten";
                _t["UI.AlignBottom"] = "Nederst";
                _t["UI.ReverseDisplays"] = "Snu skjermer";
                _t["UI.PrimaryMonitor"] = "Primær skjerm";
                _t["UI.ChoosePrimary"] = "Gjeldende primærskjerm";
                _t["UI.RefreshUI"] = "Oppdater skjerminformasjon";
                _t["UI.SetAsDefaultValues"] = "Angi som standardverdier";

                _t["UI.SaveScope.Title"] = "Lagre innstillinger";
                _t["UI.SaveScope.Message"] = "For hvem vil du lagre disse lysstyrke- og kontrastverdiene som standard?";
                _t["UI.SaveScope.AllMonitors"] = "Alle skjermer";
                _t["UI.SaveScope.ThisModel"] = "Denne modellen";
                _t["UI.SaveScope.ThisMonitor"] = "Denne skjermen";
                _t["UI.SaveScope.Disregard"] = "Ignorer";
                _t["UI.SaveScope.OnClose.Title"] = "Ulagrede endringer";
                _t["UI.SaveScope.OnClose.Message"] = "Du har justert lysstyrke eller kontrast. Lagre som standardverdier før lukking?";
                // Norwegian writes "fastvare" where every other case keeps the word "firmware" in
                // some form, such as "Firmware-Upgrade" in German and "firmwareuppdatering" in
                // Swedish.
                _t["UI.FirmwareUpgradeAvailable"] = "En fastvareoppdatering er tilgjengelig for denne skjermen.";
                _t["UI.FirmwareUpToDate"] = "Denne skjermen har allerede riktig fastvareversjon.";
                _t["UI.FirmwareUpdate"] = "Oppdater";

                // ----------------------------
                // Tooltips
                // ----------------------------
                _t["TT.Minimize"] = "Minimer";
                _t["TT.Close"] = "Lukk";
                _t["TT.AdjustBrightness"] = "Juster lysstyrken på skjermen som vises ovenfor.";
                _t["TT.AdjustContrast"] = "Juster kontrasten på skjermen som vises ovenfor.";

                _t["TT.SetDefaultsLeft"] = "Angi standardverdiene for venstre skjerm.";
                _t["TT.SetDefaultsRight"] = "Angi standardverdiene for høyre skjerm.";

                _t["TT.SyncBnC"] = "Sett lysstyrke og kontrast til samme verdi ved å bruke én glidebryter.";
                _t["TT.SyncMonitors"] = "Synkroniser begge skjermene slik at de bruker de samme verdiene.";
                
                _t["TT.PresetLaptopLeft"] = "Velg denne forhåndsinnstillingen for å plassere laptopskjermen til venstre for de eksterne skjermene.";
                _t["TT.PresetLaptopCenter"] = "Velg denne forhåndsinnstillingen for å sentrere laptopskjermen under de eksterne skjermene.";
                _t["TT.PresetLaptopRight"] = "Velg denne forhåndsinnstillingen for å plassere laptopskjermen til høyre for de eksterne skjermene.";
                _t["TT.PresetFree"] = "Bruk denne forhåndsinnstillingen for å justere skjermene via Windows 11 sine innebygde skjerminnstillinger.";
                _t["TT.AlignBottom"] = "Sørg for at alle skjermer er bunnjustert mot skjermen med høyest vertikal oppløsning.";
                _t["TT.ReverseExternal"] = "Reverserer rekkefølgen på de eksterne skjermene når hovedskjermen er plassert til høyre.";
                
                _t["TT.WindowsDisplaySettings"] = "Windows skjerminnstillinger";
                _t["TT.RefreshMonitors"] = "Oppdater skjerminformasjonen som vises ovenfor.";
                _t["TT.DarkMode"] = "Bruk dette alternativet for å vise applikasjonen i mørk modus.";
                _t["TT.Reset"] = "Tilbakestill lysstyrke og kontrast til applikasjonens standardverdier";
                _t["TT.OK"] = "Lagre og bruk justeringen av de eksterne skjermene";
                _t["TT.AlignTop"] = "Juster alle skjermer vertikalt øverst.";
                _t["TT.AlignCenter"] = "Juster alle skjermer vertikalt i midten.";
                _t["TT.AlignBottom"] = "Juster alle skjermer vertikalt nederst.";
                _t["TT.ReverseExternal"] = "Reverser plasseringen av de eksterne skjermene (venstre ↔ høyre).";
                // ----------------------------
                // Status
                // ----------------------------
                _t["Side.Left"] = "venstre";
                _t["Side.Right"] = "høyre";

                _t["Status.Initializing"] = "Initialiserer...";
                _t["Status.CheckingProjectionMode"] = "Kontrollerer projeksjonsmodus...";
                _t["Status.CheckingCurrentLayout"] = "Kontrollerer gjeldende oppsett...";
                _t["Status.SavingLayout"] = "Lagrer oppsett...";
                _t["Status.ApplyingLayout"] = "Bruker oppsett...";
                _t["Status.Ready"] = "Klar.";
                _t["Status.UIRefreshed"] = "UX/UI oppdatert...";
                _t["Status.LayoutAppliedSuccessfully"] = "Oppsett brukt.";
                _t["Status.LayoutAppliedAndVerified"] = "Oppsett brukt og verifisert.";
                _t["Status.LayoutVerificationFailed"] = "Verifisering av oppsett mislyktes.";
                _t["Status.BusyInitializing"] = "Initialiserer.";
                _t["Status.IniPathNotSet"] = "INI-bane er ikke satt.";
                _t["Status.RefreshingUi"] = "Oppdaterer brukergrensesnittet...";
                _t["Status.RefreshingMonitorInfo"] = "Oppdaterer skjerminformasjon...";
                
                _t["Status.DefaultsSaved"] = "Standardverdier lagret for nye {0} skjermer (fra {1}).";
                _t["Status.DefaultsSavedNoSide"] = "Standardverdier lagret for nye skjermer (fra {0}).";
                // Norwegian uses "Skjerm 1" and "Skjerm 2" as literal words, in the same way as
                // the Danish and Swedish texts.
                _t["Status.DefaultsCopyToM2Ok"] = "Standardverdier lagret og kopiert til Skjerm 2.";
                _t["Status.DefaultsCopyToM2Fail"] = "Standardverdier lagret for Skjerm 1, men kopiering til Skjerm 2 mislyktes.";
                _t["Status.DefaultsSaveFailed"] = "Kunne ikke lagre standardverdier.";
                _t["Msg.DefaultsSet"] = "Standardverdier for nye {0} skjermer ble satt fra:\n\n{1}\n\n{2}: {3}\n{4}: {5}";
                _t["Msg.DefaultsSetNoSide"] = "Standardverdier for nye skjermer ble satt fra:\n\n{0}\n\n{1}: {2}\n{3}: {4}";
                // Adding a language takes both a case here and an entry in Normalize.
                // ApplyOverrides only receives Current, which Normalize has already reduced, so a
                // new case without a Normalize entry is never reached.
                break;
        }
    }
}
