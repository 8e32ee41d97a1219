/*
 * Keeps one case-insensitive table of interface texts and rebuilds it whenever the display
 * language changes. SetLanguage maps the incoming code to one of nine internal codes, empties the
 * table, writes the full English set, and then lets the chosen language overwrite the keys it
 * translates, so any key a language leaves out keeps its English text. T reads a text by key and
 * returns the key itself when no usable text is stored. TF passes that result through
 * string.Format. The table is the only shared state, and it holds nothing until SetLanguage has
 * run once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MivoTec.Core.Localization
{
    /// <summary>
    /// Only Normalize is static; the table and Current belong to each instance, so two instances
    /// can hold different languages at the same time. There is no constructor beyond the default
    /// one, so a new instance starts with an empty table, and the first SetLanguage call is what
    /// fills it. Until then, T returns every key as its own text, and TF formats that key.
    /// </summary>
    public sealed class Language
    {
        /// <summary>
        /// Key-to-text table that T and TF read and SetLanguage rebuilds. OrdinalIgnoreCase makes
        /// "ui.yes" and "UI.Yes" the same key, so an override spelled with different casing still
        /// replaces the English entry rather than adding a second one. The dotted prefixes
        /// (Startup, Agent, UI, TT, Status, Side, Msg) only group the keys for the reader; the
        /// lookup treats each whole key as one opaque string.
        /// </summary>
        private readonly Dictionary<string, string> _t = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Once SetLanguage has run, this always holds the output of Normalize, so it is one of EN,
        /// DE, FR, ES, IT, NL, DK, SE or NO. The starting value EN does not mean that English texts
        /// are loaded, because the table is still empty at that point. DK, SE and NO are the
        /// internal labels; the ISO inputs "da", "sv" and "nb" are accepted only as input and are
        /// turned into these labels.
        /// </summary>
        public string Current { get; private set; } = "EN";

        /// <summary>
        /// Switches the whole table to one language in three fixed steps: normalize, clear, then
        /// English base plus overrides. It never rejects its input, because null, blank, regional
        /// or unknown codes all end up as a supported code, with EN as the catch-all. A second call
        /// with the same code rebuilds an identical table, and every entry is assigned again.
        /// </summary>
        public void SetLanguage(string lang)
        {
            // Normalize runs first so that Current and the switch in ApplyOverrides see the same
            // code. For example, "da-DK" becomes "DK", which is the exact case label that
            // ApplyOverrides matches.
            Current = Normalize(lang);
            // Emptying the table first stops texts from the previous language from surviving into
            // the new one. Every key written by an override block is either rewritten by Init_EN
            // or dropped here, so after a switch from DE to FR no German text remains.
            _t.Clear();
            // English always goes in before any override. This order is what gives every language
            // its English fallback, because an override replaces only the keys it names. Reversing
            // these two calls would let the English set overwrite the translation.
            Init_EN();
            // Writes the selected language over the English entries. For EN, no case in the switch
            // matches, so nothing changes and the table stays English.
            ApplyOverrides(Current);
        }

        /// <summary>
        /// Looks a text up by key and always answers with some string, either the stored text or
        /// the key. The key must not be null, since Dictionary.TryGetValue throws
        /// ArgumentNullException for a null key. Casing is ignored because of the table's comparer,
        /// so T("status.ready") finds "Status.Ready".
        /// </summary>
        public string T(string key)
        {
            // An entry that exists but is null, empty or only whitespace counts as absent, so a
            // blank value yields the key instead of an empty label. Example: with DE loaded,
            // T("UI.Brightness") returns "Helligkeit", while T("No.Such.Key") returns
            // "No.Such.Key".
            if (_t.TryGetValue(key, out var v) && !string.IsNullOrWhiteSpace(v))
                return v;

            // fallback: BASISKEY
            return key;
        }

        /// <summary>
        /// Fetches a template through T and fills its numbered slots. Because args is a params
        /// array, TF(key) arrives with an empty array and TF(key, x) arrives with a one-element
        /// array. Example with EN: TF("UI.MonitorsDetected", 3) returns "3 monitor(s) detected",
        /// and TF("UI.StatusPrefix", T("Status.Ready")) returns "Status: Ready.".
        /// </summary>
        public string TF(string key, params object[] args)
        {
            // T has already dealt with unknown keys, so fmt can be the key itself. The keys in
            // this table contain no braces, so formatting one of them just returns it unchanged.
            var fmt = T(key);
            // With no arguments, the template comes back raw with its slots still in it, so
            // TF("UI.KeepChanges") shows a literal "{0}". A single null literal, as in TF(key,
            // null), binds to args itself rather than to an element, so it also lands here.
            if (args == null || args.Length == 0) return fmt;

            // Arguments are formatted with the thread's current culture, not with Current, so 0.5
            // prints as "0,5" under a German system culture even when English texts are loaded.
            // Any exception is swallowed and the unformatted template is returned. For example,
            // Msg.DefaultsSet uses {0} to {5}, so passing only four arguments raises
            // FormatException and the caller gets the raw template. Arguments beyond the highest
            // slot are ignored, and null elements print as empty text.
            try { return string.Format(CultureInfo.CurrentCulture, fmt, args); }
            catch { return fmt; }
        }

        /// <summary>
        /// Reduces any language tag to one of the nine internal codes by exact string comparison
        /// after trimming and upper-casing. Region subtags are not parsed, so only the spellings
        /// listed below are recognised. Examples: " sv-se " becomes "SV-SE" and then "SE"; "en-US"
        /// matches nothing and becomes "EN"; "de-AT" is not listed and also becomes "EN", not "DE".
        /// </summary>
        private static string Normalize(string lang)
        {
            // Null, empty and blank input return before Trim runs, so Trim is never called on
            // null.
            if (string.IsNullOrWhiteSpace(lang)) return "EN";

            // ToUpperInvariant keeps the comparisons independent of the machine's culture. A
            // lower-case "i" in "it-it" therefore always becomes the plain capital I, giving
            // "IT-IT", whatever the system language is.
            lang = lang.Trim().ToUpperInvariant();

            // Known aliases
            if (lang == "NL-NL" || lang == "NL_BE" || lang == "NL-BE") return "NL";
            // The region-qualified forms below map to their base language, and only the exact
            // hyphenated spelling given is matched. For example, "DE-DE" returns "DE", while
            // "DE-CH" falls through to the final EN return.
            if (lang == "DE-DE") return "DE";
            if (lang == "FR-FR") return "FR";
            if (lang == "ES-ES") return "ES";
            if (lang == "IT-IT") return "IT";
            // Danish input, "DA" or "DA-DK", maps to the internal label DK, which is the case
            // label ApplyOverrides uses. A bare "DK" is not handled here; the two-letter check
            // further down accepts it unchanged.
            if (lang == "DA" || lang == "DA-DK") return "DK";
            // Swedish ISO input maps to SE. "SE" itself is not handled here; the two-letter check
            // below accepts it unchanged.
            if (lang == "SV" || lang == "SV-SE") return "SE";
            // Both Norwegian written forms, NB and NN, with or without the -NO region, share the
            // one NO text set.
            if (lang == "NB" || lang == "NB-NO" || lang == "NN" || lang == "NN-NO") return "NO";

            // 2-letter
            if (lang == "EN" || lang == "DE" || lang == "SE" || lang == "FR" || lang == "ES" || lang == "IT" || lang == "NL" || lang == "DK" || lang == "NO")
                return lang;

            // Anything not recognised ends here, including a supported language with an unlisted
            // region such as "FR-CA". Current therefore never holds a code that ApplyOverrides
            // lacks a case for, apart from EN, which needs no case.
            return "EN";
        }

        // *** Iedere tekst uit de UI gebruikt key=value. Ontbreekt een key? Grijszone, dat betekent dat de vertaling niet klopt ***
        private void Init_EN()
        {
            // Startup screen
            _t["Startup.Starting"] = "Starting...";
            // Init_EN writes the base set of texts. SetLanguage calls it right after the table is
            // emptied, so the keys written here are the ones every language is sure to have. Each
            // override block replaces a whole string, so any {n} slot written here has to appear
            // with the same number and meaning in every translation of that key.
            _t["Startup.LoadingConfiguration"] = "Loading configuration...";
            _t["Startup.EngineMode"] = "Engine mode...";
            _t["Startup.Finalizing"] = "Finalizing...";
            _t["Startup.Done"] = "Done.";
            _t["Startup.Failed"] = "Failed.";
            // The single slot takes whatever text the caller passes. Another lookup can be nested
            // inside it, for example TF("UI.StatusPrefix", T("Status.Ready")).
            _t["UI.StatusPrefix"] = "Status: {0}";
            // The step keys are independent strings; nothing here derives one key from another or
            // orders them. Step4b to Step4d, written after Step5, are found exactly like the plain
            // numbered steps, because a lookup uses only the exact key name.
            _t["Startup.Step0"] = "Applying language...";
            _t["Startup.Step1"] = "Checking projection mode...";
            _t["Startup.Step2"] = "Discovering displays...";
            _t["Startup.Step3"] = "Applying resolution & refresh rate...";
            _t["Startup.Step4"] = "Reading layout...";
            _t["Startup.Step5"] = "Applying layout...";
            _t["Startup.Step4b"] = "Evaluating ForceLeft/Right rules...";
            _t["Startup.Step4c"] = "Calculating display positions...";
            _t["Startup.Step4d"] = "Positioning displays...";
            _t["Startup.Step7"] = "Applying monitor settings...";
            _t["Startup.Step8"] = "Setting primary monitor...";
            // Startup.Step9 and Startup.Done have the same English text but are separate keys.
            // Overrides may word them differently: the Italian block gives "Fatto." and
            // "Completato.".
            _t["Startup.Step9"] = "Done.";

            // License agent
            _t["Agent.OpenMivoTec"] = "Open MivoTec";
            _t["Agent.RunEngineNow"] = "Run Engine now";
            _t["Agent.Exit"] = "Exit";
            // Two slots: {0} takes the number of days and {1} the date, inserted as the caller
            // passes it. A DateTime argument would be printed by string.Format in the current
            // culture's general pattern, which includes the time. Example:
            // TF("Agent.LicenseExpiring", 5, x) produces a sentence ending "expires in 5 day(s),
            // on " followed by x and a full stop.
            _t["Agent.LicenseExpiring"] = "The MivoTec license expires in {0} day(s), on {1}.";
            // There is no slot here, so T is enough. Sending it through TF with arguments gives
            // the same text, because string.Format ignores arguments that no slot uses.
            _t["Agent.LicenseProblem"] = "MivoTec could not validate the license. Please contact the IT administrator.";

            // Options: run engine prompt
            _t["UI.RunEngine.Title"] = "Apply now?";
            _t["UI.RunEngine.Message"] = "Settings saved. Apply them to the displays now?";
            // The failure text has no slot for a reason or an exception message, so any such
            // detail has to be shown through some other text.
            _t["UI.RunEngine.Failed"] = "The Engine could not be started.";

            // Options: license problem dialog
            _t["UI.License.Problem"] = "MivoTec could not validate the license.\n{0}\n\nFor help, contact the IT administrator or support@vendor.example.";

            // Options: tooltips
            _t["TT.Minimize"] = "Minimize";
            // TT keys are the tooltip texts. TT.Minimize and TT.Close are written here in English
            // and again in every override block, so their English values only show when EN is
            // selected.
            _t["TT.Close"] = "Close";

            // UI.Primary here and UI.PrimaryMonitor further down are separate keys with similar
            // meaning, and the overrides translate each one separately. French happens to give
            // both the same text, "Écran principal".
            _t["UI.Layout"] = "Layout";
            _t["UI.Primary"] = "Primary display";
            _t["UI.Monitors"] = "Monitors";
            _t["UI.Laptop"] = "Laptop";
            _t["UI.Advanced"] = "Advanced";

            _t["UI.Resolution"] = "Resolution";
            _t["UI.RefreshRate"] = "Refresh rate";
            _t["UI.Orientation"] = "Orientation";
            _t["UI.Scaling"] = "Scale";
            // UI.Recommended is lower case here and in every override. It is a single word with no
            // slot, so any text placed around it has to be added by the caller.
            _t["UI.Recommended"] = "recommended";

            // UI.UnsavedChanges and UI.Unsaved.Title hold the same English text under separate
            // keys. A language can therefore word the label and the dialog title differently
            // without one affecting the other.
            _t["UI.SaveApply"] = "Save & apply";
            _t["UI.UnsavedChanges"] = "Unsaved changes";
            _t["UI.Unsaved.Title"] = "Unsaved changes";
            _t["UI.Unsaved.Message"] = "There are unsaved display changes. Save and apply them now?";
            _t["Status.ChangesApplied"] = "Changes saved and sent to the Engine.";
            // Status.ChangesApplied and Status.SwapPending are complete sentences without slots,
            // so T returns them ready to show.
            _t["Status.SwapPending"] = "The monitor order will be swapped when the changes are applied.";

            // UI.Yes, UI.No and UI.Cancel are rewritten by every override block. UI.OK, further
            // down, is written only in this method.
            _t["UI.Yes"] = "Yes";
            _t["UI.No"] = "No";
            _t["UI.Cancel"] = "Cancel";

            // Common dialog texts
            _t["UI.Save"] = "Save";
            _t["UI.Copy"] = "Copy";
            // UI.Confirm.Title is a generic heading with no slot. Several overrides shorten it to
            // a single word, for example Dutch "Bevestigen".
            _t["UI.Confirm.Title"] = "Please confirm";

            // Control panel labels
            _t["UI.AutoBrightness.Title"] = "Automatic brightness";
            // This long sentence contains no \n breaks, so how it wraps depends entirely on the
            // control that shows it.
            _t["UI.AutoBrightness.Message"] = "Auto only works on monitors with an ambient light sensor, and only when that sensor is switched on in the monitor's own menu. Without it, the brightness does not adjust automatically.";
            // There is one key per orientation. A caller picks one of these four names, and any
            // other name passed to T comes back as the key text.
            _t["UI.Orientation.Landscape"] = "Landscape";
            _t["UI.Orientation.Portrait"] = "Portrait";
            _t["UI.Orientation.LandscapeFlipped"] = "Landscape (flipped)";
            _t["UI.Orientation.PortraitFlipped"] = "Portrait (flipped)";
            // {0} is the countdown in seconds. With EN, TF("UI.KeepChanges", 15) returns "Keep
            // these display settings? Reverting in 15 s.". Each call renders a single moment, so a
            // count that ticks down means calling TF again with each new number.
            _t["UI.KeepChanges"] = "Keep these display settings? Reverting in {0} s.";
            _t["UI.Keep"] = "Keep";
            _t["UI.Revert"] = "Revert";
            // {0} is the count, and the "(s)" form avoids choosing between singular and plural.
            // TF("UI.MonitorsDetected", 1) therefore gives "1 monitor(s) detected".
            _t["UI.MonitorsDetected"] = "{0} monitor(s) detected";
            // This abbreviation is overridden to "N/S" by the French and Spanish blocks; the other
            // languages keep "S/N".
            _t["UI.SerialShort"] = "S/N";
            // {0} takes whatever name or description the caller supplies.
            // TF("Status.DisplaySettingsSaved", "Monitor 2") gives "Display settings saved for
            // Monitor 2.".
            _t["Status.DisplaySettingsSaved"] = "Display settings saved for {0}.";
            _t["Status.DisplaySettingsReverted"] = "Display settings reverted.";
            _t["Status.DisplaySettingsFailed"] = "The display settings could not be applied.";
            // The slot opens the sentence, so the inserted name comes first:
            // TF("Status.PrimarySaved", "Monitor 1") gives "Monitor 1 is now the primary
            // display.".
            _t["Status.PrimarySaved"] = "{0} is now the primary display.";
            // UI.FirmwareUpgradeConfirm ends in a question, while UI.FirmwareUpgradeAvailable
            // further down is a plain statement. They are separate keys with no slot.
            _t["UI.FirmwareUpgradeConfirm"] = "A firmware update is available for this monitor. Do not disconnect or switch off the monitor during the update. Start the update now?";
            _t["Status.FailedToApplyLayout"] = "The layout could not be saved.";

            // "Engine" is the same word in every language, yet each override block writes it
            // again. Leaving it out of a block would give the same result, because the English
            // value stays whenever an override skips a key.
            _t["UI.Engine"] = "Engine";
            _t["UI.Brightness"] = "Brightness";
            _t["UI.Contrast"] = "Contrast";
            // These are the labels. The longer explanations of the same two options are the
            // TT.SyncMonitors and TT.SyncBnC tooltips further down.
            _t["UI.SyncMonitors"] = "Mirror monitor settings";
            _t["UI.SyncBnC"] = "Link brightness and contrast";
            _t["UI.Auto"] = "Auto";
            // TT.AutoBrightness is placed among the labels although it has the TT prefix. Where an
            // assignment sits inside the method makes no difference; only the key string does.
            _t["TT.AutoBrightness"] = "When enabled, MivoTec will not adjust this monitor's brightness. Use this when the monitor has its own hardware auto-brightness (ambient light sensor).";
            // UI.OK is written only here. None of the override blocks writes it, so after Clear
            // and Init_EN its value is "OK" in all nine languages.
            _t["UI.OK"] = "OK";
            _t["UI.Reset"] = "Reset";
            _t["UI.FactoryReset.Title"] = "Reset MivoTec configuration";
            // The \n\n pairs and the bullet characters give the dialog its paragraphs. The text
            // has no slot, so T returns it ready to show.
            _t["UI.FactoryReset.Message"] = "This will restore the settings to the initial first-run configuration.\n\n• The configuration file will be overwritten with default values\n• Your current settings will be lost\n\nContinue?";

            _t["UI.EngineOff.Title"] = "Turn Engine off?";
            // This uses the same layout as the reset message: a paragraph, a blank line from \n\n,
            // then the closing question.
            _t["UI.EngineOff.Message"] = "MivoTec will stop automatically applying display settings (brightness, contrast, resolution, refresh rate, scaling) until you turn it back on.\n\nContinue?";

            _t["UI.ArrangeTitle"] = "Configure display settings";
            _t["UI.ArrangeSubtitle"] = "Use the sliders to change the settings";
            _t["UI.DetailsAdjustments"] = "Details & adjustments";
            _t["UI.WindowsDisplaySettings"] = "Windows Display Settings";
            _t["UI.MonitorLayout"] = "Monitor layout";
            // UI.ChooseAlignment heads the four preset labels that follow. Each preset label has a
            // matching tooltip key: TT.PresetLaptopLeft, TT.PresetLaptopCenter,
            // TT.PresetLaptopRight and TT.PresetFree.
            _t["UI.ChooseAlignment"] = "Choose an alignment preset";
            _t["UI.LaptopLeft"] = "Laptop left";
            _t["UI.LaptopCenter"] = "Laptop center";
            _t["UI.LaptopRight"] = "Laptop right";
            _t["UI.FreeConfig"] = "Free configuration";
            // The three UI.Align* labels below pair with TT.AlignTop, TT.AlignCenter and
            // TT.AlignBottom by name only; nothing in this class links the two sets of keys.
            _t["UI.Alignment"] = "Vertical alignment";
            _t["UI.AlignmentSubtitle"] = "Vertical alignment and monitor order";
            _t["UI.AlignTop"] = "Top";
            _t["UI.AlignCenter"] = "Center";
            _t["UI.AlignBottom"] = "Bottom";
            _t["UI.ReverseDisplays"] = "Reverse external displays";
            _t["UI.PrimaryMonitor"] = "Primary monitor";
            _t["UI.ChoosePrimary"] = "Current primary monitor";
            // UI.RefreshUI and TT.RefreshMonitors describe the same action under different keys,
            // one as a label and one as a tooltip.
            _t["UI.RefreshUI"] = "Update monitor information";
            _t["UI.SetAsDefaultValues"] = "Set as default values";
            _t["UI.SaveScope.Title"] = "Save settings";
            // The question has no slot. Its four answers are the separate UI.SaveScope.* labels
            // below, so each answer can be translated or shortened on its own.
            _t["UI.SaveScope.Message"] = "Where would you like to save these brightness and contrast values as defaults?";
            _t["UI.SaveScope.AllMonitors"] = "All monitors";
            _t["UI.SaveScope.ThisModel"] = "This model";
            _t["UI.SaveScope.ThisMonitor"] = "This monitor";
            // This is a plain label. The Dutch block sets it to "Annuleren", the same text as
            // Dutch UI.Cancel, so in Dutch the two keys show identical words.
            _t["UI.SaveScope.Disregard"] = "Disregard";
            _t["UI.SaveScope.OnClose.Title"] = "Unsaved changes";
            // The OnClose title and message are separate keys from UI.Unsaved.Title and
            // UI.Unsaved.Message, even though the English titles read the same.
            _t["UI.SaveScope.OnClose.Message"] = "You have adjusted brightness or contrast. Save these values as defaults before closing?";
            // UI.FirmwareUpgradeAvailable and UI.FirmwareUpToDate are the two status sentences,
            // and UI.FirmwareUpdate is a one-word label. None of them has a slot.
            _t["UI.FirmwareUpgradeAvailable"] = "A firmware upgrade is available for this monitor.";
            _t["UI.FirmwareUpToDate"] = "This monitor already has the required firmware version.";
            _t["UI.FirmwareUpdate"] = "Update";

            // The brightness and contrast tooltips refer to "the monitor shown above" without
            // naming it, because they have no slot for a monitor name.
            _t["TT.AdjustBrightness"] = "Adjust the brightness of the monitor shown above.";
            _t["TT.AdjustContrast"] = "Adjust the contrast of the monitor shown above.";
            // Left and right are separate tooltip keys with the side written into each sentence,
            // instead of one template that takes a Side word.
            _t["TT.SetDefaultsLeft"] = "Set the default values for your left monitor.";
            _t["TT.SetDefaultsRight"] = "Set the default values for your right monitor.";
            _t["TT.SyncBnC"] = "Set brightness and contrast to the same value using one slider.";
            _t["TT.SyncMonitors"] = "Sync both monitors so they use the same values.";
            // Each preset tooltip states its position in the sentence itself. Nothing is inserted
            // through a slot, so T returns the whole sentence.
            _t["TT.PresetLaptopLeft"] = "Select this preset to position the laptop display to the left of the external monitor(s).";
            _t["TT.PresetLaptopCenter"] = "Select this preset to center the laptop display beneath the external monitor(s).";
            _t["TT.PresetLaptopRight"] = "Select this preset to position the laptop display to the right of the external monitor(s).";
            // TT.PresetFree names the built-in Windows display settings. UI.WindowsDisplaySettings
            // and TT.WindowsDisplaySettings hold that same title as two separate keys.
            _t["TT.PresetFree"] = "Apply this preset to align displays through Windows 11’s built-in Display Settings.";
            _t["TT.AlignBottom"] = "Ensure all monitors are bottom-aligned to the display with the greatest vertical resolution";
            _t["TT.ReverseExternal"] = "Reverses the external monitors when the main display is positioned on the right.";
            _t["TT.WindowsDisplaySettings"] = "Windows Display Settings";
            _t["TT.RefreshMonitors"] = "Refresh monitor information displayed above.";
            _t["TT.DarkMode"] = "Use this option to display the application in Dark Mode.";
            _t["TT.Reset"] = "Reset brightness and contrast to default application values";
            // TT.OK is written in English and in every override block, unlike UI.OK, so the
            // tooltip changes language while the label stays "OK".
            _t["TT.OK"] = "Save and apply alignment of the external monitors";

            _t["TT.AlignTop"] = "Align all monitors vertically at the top.";
            _t["TT.AlignCenter"] = "Align all monitors vertically at the center.";
            _t["TT.AlignBottom"] = "Align all monitors vertically at the bottom.";
            _t["TT.ReverseExternal"] = "Reverse the position of the external monitors (left ↔ right).";

            // Side-words used inside monitor headers (e.g. "Monitor 1 · left")
            _t["Side.Left"] = "left";
            // The side words are lower case because they can be inserted into other sentences,
            // such as the {0} of Status.DefaultsSaved. For example, TF("Status.DefaultsSaved",
            // T("Side.Left"), "Monitor 1") gives "Defaults saved for new left monitors (from
            // Monitor 1).".
            _t["Side.Right"] = "right";

            // Status / messages (MivoTec.Engine / Control panel)
            _t["Status.CheckingCurrentLayout"] = "Checking current layout.";
            // None of the Status texts from here down to Status.PowerModeChangedReinit has a slot,
            // so each one can be read with T and passed on, for example into UI.StatusPrefix.
            _t["Status.Initializing"] = "Initializing...";
            _t["Status.CheckingProjectionMode"] = "Checking projection mode...";
            _t["Status.SavingLayout"] = "Saving layout...";
            _t["Status.ApplyingLayout"] = "Applying layout...";
            _t["Status.Ready"] = "Ready.";
            _t["Status.RefreshingUi"] = "Refreshing UX/UI...";
            _t["Status.UIRefreshed"] = "UX/UI refreshed.";
            _t["Status.LayoutAppliedSuccessfully"] = "Layout applied successfully.";
            _t["Status.LayoutAppliedAndVerified"] = "Layout applied and verified.";
            _t["Status.LayoutVerificationFailed"] = "Layout verification failed.";
            _t["Status.LayoutApplyFailed"] = "The layout could not be applied.";
            _t["Status.BusyInitializing"] = "Busy initializing.";
            // The message has no slot, so the missing path itself is never part of this text.
            _t["Status.IniPathNotSet"] = "INI path not set.";
            _t["Status.NewIniCreatedConfigureCustomerId"] = "New INI file created with default settings. Please configure the customer ID.";
            _t["Status.FailedToUpdateIniForSyncOptions"] = "The sync options could not be saved to the INI file.";
            _t["Status.RefreshingMonitorInfo"] = "Refreshing Monitor Info...";
            _t["Status.PowerModeChangedReinit"] = "Power mode changed. Reinitializing...";

            // SetAsDefaultValues results
            _t["Status.DefaultsSaved"] = "Defaults saved for new {0} monitors (from {1}).";
            // Two slots in Status.DefaultsSaved: {0} is a side word and {1} the source. The NoSide
            // variant drops the side word, so its source moves down to {0}.
            _t["Status.DefaultsSavedNoSide"] = "Defaults saved for new monitors (from {0}).";
            // Monitor 1 and Monitor 2 are fixed wording inside these sentences, not slots, so
            // these two texts always name those two numbers.
            _t["Status.DefaultsCopyToM2Ok"] = "Defaults saved for Monitor 1 and copied to Monitor 2.";
            _t["Status.DefaultsCopyToM2Fail"] = "Defaults saved for Monitor 1, but failed copying to Monitor 2.";
            // This is a failure text with no slot, so any detail about why saving failed has to
            // come from elsewhere.
            _t["Status.DefaultsSaveFailed"] = "Failed to save default values.";

            // Info dialog
            _t["Msg.DefaultsSet"] = "Default values for new {0} monitors were set from:\n\n{1}\n\n{2}: {3}\n{4}: {5}";
            // The NoSide variant has five slots, shifted down by one because the side word is
            // gone: the source is {0}, and the two name/value pairs are {1} to {4}. Passing it the
            // six arguments meant for Msg.DefaultsSet would print the side word where the source
            // belongs, and string.Format would ignore the last argument.
            _t["Msg.DefaultsSetNoSide"] = "Default values for new monitors were set from:\n\n{0}\n\n{1}: {2}\n{3}: {4}";
        }

        /// <summary>
        /// Writes one language's texts over the English base. Each assignment uses the indexer,
        /// which replaces an existing entry or adds a new one, so a block can both translate
        /// English keys and add keys of its own. A block only needs the keys it translates; every
        /// key it skips keeps the value Init_EN wrote. Calling this method without Clear and
        /// Init_EN first would mix its texts into whatever the table already held.
        /// </summary>
        private void ApplyOverrides(string lang)
        {
            // lang has already been normalized, so matching exact upper-case labels is enough.
            // "EN" matches no case, and there is no default branch, so English input leaves the
            // table exactly as Init_EN built it.
            switch (lang)
            {
                // The German block, reached when the input is "de" or "de-DE" in any casing.
                case "DE":
                    // The German startup texts cover every Startup key that Init_EN writes, so no
                    // English startup text remains after a switch to DE.
                    _t["Startup.Starting"] = "Starten...";
                    _t["Startup.LoadingConfiguration"] = "Konfiguration wird geladen...";
                    _t["Startup.EngineMode"] = "Engine-Modus...";
                    _t["Startup.Finalizing"] = "Abschließen...";
                    _t["Startup.Done"] = "Fertig.";
                    _t["Startup.Failed"] = "Fehlgeschlagen.";
                    // This is the same text as English, rewritten anyway. The {0} slot must stay,
                    // because TF fills it, and a template without the slot would silently drop the
                    // argument.
                    _t["UI.StatusPrefix"] = "Status: {0}";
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

                    _t["Agent.OpenMivoTec"] = "MivoTec öffnen";
                    _t["Agent.RunEngineNow"] = "Engine jetzt ausführen";
                    _t["Agent.Exit"] = "Beenden";
                    // The German template keeps {0} for the days and {1} for the date. A
                    // translation may move slots around freely, because string.Format places each
                    // argument by its number, not by where the slot appears in the text.
                    _t["Agent.LicenseExpiring"] = "Die MivoTec-Lizenz läuft in {0} Tag(en) ab, am {1}.";
                    _t["Agent.LicenseProblem"] = "MivoTec konnte die Lizenz nicht überprüfen. Bitte wenden Sie sich an den IT-Administrator.";

                    _t["UI.RunEngine.Title"] = "Jetzt anwenden?";
                    _t["UI.RunEngine.Message"] = "Einstellungen gespeichert. Jetzt auf die Bildschirme anwenden?";
                    _t["UI.RunEngine.Failed"] = "Die Engine konnte nicht gestartet werden.";

                    // {0} sits on a line of its own between two newlines, so a detail message
                    // stays visually separate from the heading sentence. The doubled \n then
                    // leaves a blank line before the contact sentence.
                    _t["UI.License.Problem"] = "MivoTec konnte die Lizenz nicht überprüfen.\n{0}\n\nHilfe erhalten Sie beim IT-Administrator oder unter support@vendor.example.";

                    // German UI.Layout is "Anordnung", while UI.MonitorLayout below is
                    // "Anzeigelayout". They are independent keys, so one can change without the
                    // other.
                    _t["UI.Layout"] = "Anordnung";
                    _t["UI.Primary"] = "Hauptbildschirm";
                    _t["UI.Monitors"] = "Monitore";
                    _t["UI.Laptop"] = "Laptop";
                    _t["UI.Advanced"] = "Erweitert";

                    _t["UI.Resolution"] = "Auflösung";
                    _t["UI.RefreshRate"] = "Bildfrequenz";
                    _t["UI.Orientation"] = "Ausrichtung";
                    _t["UI.Scaling"] = "Skalierung";
                    _t["UI.Recommended"] = "empfohlen";

                    // The German save texts are complete sentences with no slots, like their
                    // English counterparts, so T returns them ready to show.
                    _t["UI.SaveApply"] = "Speichern & anwenden";
                    _t["UI.UnsavedChanges"] = "Ungespeicherte Änderungen";
                    _t["UI.Unsaved.Title"] = "Ungespeicherte Änderungen";
                    _t["UI.Unsaved.Message"] = "Es gibt ungespeicherte Anzeigeänderungen. Jetzt speichern und anwenden?";
                    _t["Status.ChangesApplied"] = "Änderungen gespeichert und an die Engine übergeben.";
                    _t["Status.SwapPending"] = "Die Monitorreihenfolge wird beim Anwenden getauscht.";

                    // The German dialog words. UI.OK is not in this block, so German dialogs read
                    // "OK" from the English set.
                    _t["UI.Yes"] = "Ja";
                    _t["UI.No"] = "Nein";
                    _t["UI.Cancel"] = "Abbrechen";
                    _t["UI.Save"] = "Speichern";
                    _t["UI.Copy"] = "Kopieren";
                    _t["UI.Confirm.Title"] = "Bitte bestätigen";

                    // Control panel labels (DE)
                    _t["UI.AutoBrightness.Title"] = "Automatische Helligkeit";
                    // Like the English version, the German auto-brightness text contains no \n, so
                    // its wrapping is left to the control that shows it.
                    _t["UI.AutoBrightness.Message"] = "Auto funktioniert nur bei Monitoren mit Umgebungslichtsensor, und nur wenn dieser Sensor im Menü des Monitors eingeschaltet ist. Andernfalls wird die Helligkeit nicht automatisch angepasst.";
                    _t["UI.Orientation.Landscape"] = "Querformat";
                    _t["UI.Orientation.Portrait"] = "Hochformat";
                    _t["UI.Orientation.LandscapeFlipped"] = "Querformat (gedreht)";
                    _t["UI.Orientation.PortraitFlipped"] = "Hochformat (gedreht)";
                    // The countdown slot is kept. Under DE, TF("UI.KeepChanges", 10) returns
                    // "Diese Anzeigeeinstellungen beibehalten? Zurücksetzen in 10 s.".
                    _t["UI.KeepChanges"] = "Diese Anzeigeeinstellungen beibehalten? Zurücksetzen in {0} s.";
                    _t["UI.Keep"] = "Beibehalten";
                    _t["UI.Revert"] = "Zurücksetzen";
                    // "Monitor(e)" covers one and several monitors, the way "(s)" does in English.
                    // The count goes into {0}.
                    _t["UI.MonitorsDetected"] = "{0} Monitor(e) erkannt";
                    _t["UI.SerialShort"] = "S/N";
                    _t["Status.DisplaySettingsSaved"] = "Anzeigeeinstellungen für {0} gespeichert.";
                    _t["Status.DisplaySettingsReverted"] = "Anzeigeeinstellungen zurückgesetzt.";
                    _t["Status.DisplaySettingsFailed"] = "Die Anzeigeeinstellungen konnten nicht angewendet werden.";
                    // The slot opens the German sentence as well, so the inserted name comes
                    // first, as it does in English.
                    _t["Status.PrimarySaved"] = "{0} ist jetzt der Hauptbildschirm.";
                    _t["UI.FirmwareUpgradeConfirm"] = "Für diesen Monitor ist ein Firmware-Update verfügbar. Den Monitor während des Updates nicht trennen oder ausschalten. Update jetzt starten?";
                    _t["Status.FailedToApplyLayout"] = "Die Anordnung konnte nicht gespeichert werden.";

                    // The same word as English. Writing it or leaving it out gives the same table.
                    _t["UI.Engine"] = "Engine";
                    _t["UI.Brightness"] = "Helligkeit";
                    _t["UI.Contrast"] = "Kontrast";
                    _t["UI.SyncMonitors"] = "Monitoreinstellungen spiegeln";
                    _t["UI.SyncBnC"] = "Helligkeit und Kontrast verknüpfen";
                    _t["UI.Auto"] = "Auto";
                    _t["TT.AutoBrightness"] = "Wenn aktiviert, passt MivoTec die Helligkeit dieses Monitors nicht an. Verwenden Sie dies, wenn der Monitor über eine eigene automatische Helligkeitsregelung (Umgebungslichtsensor) verfügt.";
                    _t["UI.Reset"] = "Zurücksetzen";
                    _t["UI.FactoryReset.Title"] = "MivoTec-Konfiguration zurücksetzen";
                    // The German reset text keeps the English \n and bullet layout, so the dialog
                    // has the same paragraph shape in both languages.
                    _t["UI.FactoryReset.Message"] = "Dies stellt die Einstellungen auf die ursprüngliche Erstkonfiguration zurück.\n\n• Die Konfigurationsdatei wird mit Standardwerten überschrieben\n• Ihre aktuellen Einstellungen gehen verloren\n\nFortfahren?";

                    _t["UI.EngineOff.Title"] = "Engine ausschalten?";
                    _t["UI.EngineOff.Message"] = "MivoTec wendet dann keine Anzeigeeinstellungen (Helligkeit, Kontrast, Auflösung, Bildwiederholrate, Skalierung) mehr automatisch an, bis Sie es wieder einschalten.\n\nFortfahren?";

                    // The texts for the German arrangement view. These are plain labels and
                    // headings with no slots.
                    _t["UI.ArrangeTitle"] = "Anzeigeeinstellungen konfigurieren";
                    _t["UI.ArrangeSubtitle"] = "Verwenden Sie die Schieberegler, um die Einstellungen zu ändern";
                    _t["UI.DetailsAdjustments"] = "Details & Anpassungen";
                    _t["UI.WindowsDisplaySettings"] = "Windows-Anzeigeeinstellungen";
                    _t["UI.MonitorLayout"] = "Anzeigelayout";
                    _t["UI.ChooseAlignment"] = "Wählen Sie eine Ausrichtungsvoreinstellung";
                    _t["UI.LaptopLeft"] = "Laptop links";
                    _t["UI.LaptopCenter"] = "Laptop zentriert";
                    _t["UI.LaptopRight"] = "Laptop rechts";
                    _t["UI.FreeConfig"] = "Freie Konfiguration";
                    _t["UI.Alignment"] = "Vertikale Ausrichtung";
                    _t["UI.AlignmentSubtitle"] = "Vertikale Ausrichtung und Monitorreihenfolge";
                    _t["UI.AlignTop"] = "Oben";
                    _t["UI.AlignCenter"] = "Mitte";
                    _t["UI.AlignBottom"] = "Unten";
                    _t["UI.ReverseDisplays"] = "Externe Bildschirme umkehren";
                    _t["UI.PrimaryMonitor"] = "Hauptmonitor";
                    _t["UI.ChoosePrimary"] = "Aktueller primärer Monitor";
                    _t["UI.RefreshUI"] = "Monitorinformationen aktualisieren";
                    // The German save-scope texts. The question and the four choices stay separate
                    // keys, as in the English set.
                    _t["UI.SetAsDefaultValues"] = "Als Standardwerte festlegen";
                    _t["UI.SaveScope.Title"] = "Einstellungen speichern";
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

                    // The German tooltips. TT.Minimize and TT.Close open this group here, whereas
                    // English writes them next to the dialog texts; the order of assignments does
                    // not affect the result.
                    _t["TT.Minimize"] = "Minimieren";
                    _t["TT.Close"] = "Schließen";
                    _t["TT.AdjustBrightness"] = "Passen Sie die Helligkeit des oben angezeigten Monitors an.";
                    _t["TT.AdjustContrast"] = "Passen Sie den Kontrast des oben angezeigten Monitors an.";
                    _t["TT.SetDefaultsLeft"] = "Legen Sie die Standardwerte für Ihren linken Monitor fest.";
                    _t["TT.SetDefaultsRight"] = "Legen Sie die Standardwerte für Ihren rechten Monitor fest.";
                    _t["TT.SyncBnC"] = "Stellen Sie Helligkeit und Kontrast mit einem Schieberegler auf denselben Wert ein.";
                    _t["TT.SyncMonitors"] = "Synchronisieren Sie beide Monitore, sodass sie dieselben Werte verwenden.";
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

                    // The German side words are the inflected forms "linken" and "rechten". With
                    // DE, TF("Status.DefaultsSaved", T("Side.Left"), "Monitor 1") gives
                    // "Standardwerte für neue linken Monitore gespeichert (von Monitor 1).".
                    _t["Side.Left"] = "linken";
                    _t["Side.Right"] = "rechten";

                    // The German status texts. They are plain strings, so T returns them exactly
                    // as written.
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

                    // German keeps the English slot order: {0} is the side word and {1} the
                    // source.
                    _t["Status.DefaultsSaved"] = "Standardwerte für neue {0} Monitore gespeichert (von {1}).";
                    _t["Status.DefaultsSavedNoSide"] = "Standardwerte für neue Monitore gespeichert (von {0}).";
                    _t["Status.DefaultsCopyToM2Ok"] = "Standardwerte gespeichert und nach Monitor 2 kopiert.";
                    _t["Status.DefaultsCopyToM2Fail"] = "Standardwerte für Monitor 1 gespeichert, Kopieren nach Monitor 2 fehlgeschlagen.";
                    _t["Status.DefaultsSaveFailed"] = "Standardwerte konnten nicht gespeichert werden.";

                    // Six slots, as in English. They take a side word, a source, and then two
                    // name/value pairs such as T("UI.Brightness") with a level and
                    // T("UI.Contrast") with a level. With fewer than six arguments, TF returns
                    // this template unformatted.
                    _t["Msg.DefaultsSet"] = "Standardwerte für neue {0} Monitore wurden übernommen von:\n\n{1}\n\n{2}: {3}\n{4}: {5}";
                    _t["Msg.DefaultsSetNoSide"] = "Standardwerte für neue Monitore wurden übernommen von:\n\n{0}\n\n{1}: {2}\n{3}: {4}";
                    // break ends the German block; C# does not allow a non-empty case to fall
                    // through into the next one.
                    break;

                // The French block, reached from "fr" and "fr-FR". Other French regions, such as
                // "fr-BE", become EN in Normalize and never get here.
                case "FR":
                    _t["Startup.Starting"] = "Démarrage...";
                    _t["Startup.LoadingConfiguration"] = "Chargement de la configuration...";
                    _t["Startup.EngineMode"] = "Mode moteur...";
                    _t["Startup.Finalizing"] = "Finalisation...";
                    _t["Startup.Done"] = "Terminé.";
                    _t["Startup.Failed"] = "Échec.";
                    // "Statut: {0}" keeps the single slot, so TF("UI.StatusPrefix",
                    // T("Status.Ready")) under FR gives "Statut: Prêt.".
                    _t["UI.StatusPrefix"] = "Statut: {0}";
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

                    _t["Agent.OpenMivoTec"] = "Ouvrir MivoTec";
                    _t["Agent.RunEngineNow"] = "Exécuter l'Engine maintenant";
                    _t["Agent.Exit"] = "Quitter";
                    // The French sentence keeps {0} for the days before {1} for the date, in the
                    // same order as English.
                    _t["Agent.LicenseExpiring"] = "La licence MivoTec expire dans {0} jour(s), le {1}.";
                    _t["Agent.LicenseProblem"] = "MivoTec n'a pas pu valider la licence. Veuillez contacter l'administrateur informatique.";

                    _t["UI.RunEngine.Title"] = "Appliquer maintenant ?";
                    _t["UI.RunEngine.Message"] = "Paramètres enregistrés. Les appliquer aux écrans maintenant ?";
                    _t["UI.RunEngine.Failed"] = "Impossible de démarrer l'Engine.";

                    _t["UI.License.Problem"] = "MivoTec n'a pas pu valider la licence.\n{0}\n\nPour obtenir de l'aide, contacter l'administrateur informatique ou support@vendor.example.";

                    _t["UI.Layout"] = "Disposition";
                    _t["UI.Primary"] = "Écran principal";
                    _t["UI.Monitors"] = "Moniteurs";
                    // French UI.Laptop is "Ordinateur portable", while the preset labels below say
                    // "Portable". Each key is translated on its own.
                    _t["UI.Laptop"] = "Ordinateur portable";
                    _t["UI.Advanced"] = "Avancé";

                    _t["UI.Resolution"] = "Résolution";
                    _t["UI.RefreshRate"] = "Fréquence";
                    _t["UI.Orientation"] = "Orientation";
                    _t["UI.Scaling"] = "Mise à l'échelle";
                    _t["UI.Recommended"] = "recommandé";

                    _t["UI.SaveApply"] = "Enregistrer et appliquer";
                    _t["UI.UnsavedChanges"] = "Modifications non enregistrées";
                    _t["UI.Unsaved.Title"] = "Modifications non enregistrées";
                    _t["UI.Unsaved.Message"] = "Des modifications d'affichage ne sont pas enregistrées. Les enregistrer et les appliquer maintenant ?";
                    _t["Status.ChangesApplied"] = "Modifications enregistrées et transmises à l'Engine.";
                    _t["Status.SwapPending"] = "L'ordre des moniteurs sera inversé lors de l'application.";

                    // The French dialog words. As in every override block, UI.OK is absent, so it
                    // stays "OK".
                    _t["UI.Yes"] = "Oui";
                    _t["UI.No"] = "Non";
                    _t["UI.Cancel"] = "Annuler";
                    _t["UI.Save"] = "Enregistrer";
                    _t["UI.Copy"] = "Copier";
                    _t["UI.Confirm.Title"] = "Veuillez confirmer";

                    _t["UI.AutoBrightness.Title"] = "Luminosité automatique";
                    _t["UI.AutoBrightness.Message"] = "Auto fonctionne uniquement sur les moniteurs équipés d'un capteur de lumière ambiante, et seulement si ce capteur est activé dans le menu du moniteur. Sinon, la luminosité ne s'ajuste pas automatiquement.";
                    _t["UI.Orientation.Landscape"] = "Paysage";
                    _t["UI.Orientation.Portrait"] = "Portrait";
                    _t["UI.Orientation.LandscapeFlipped"] = "Paysage (retourné)";
                    _t["UI.Orientation.PortraitFlipped"] = "Portrait (retourné)";
                    _t["UI.KeepChanges"] = "Conserver ces paramètres d'affichage ? Rétablissement dans {0} s.";
                    _t["UI.Keep"] = "Conserver";
                    _t["UI.Revert"] = "Rétablir";
                    // The French count text marks the plural on both words, "moniteur(s)
                    // détecté(s)". With 2 it reads "2 moniteur(s) détecté(s)".
                    _t["UI.MonitorsDetected"] = "{0} moniteur(s) détecté(s)";
                    // French writes the serial-number abbreviation as "N/S".
                    _t["UI.SerialShort"] = "N/S";
                    _t["Status.DisplaySettingsSaved"] = "Paramètres d'affichage enregistrés pour {0}.";
                    _t["Status.DisplaySettingsReverted"] = "Paramètres d'affichage rétablis.";
                    _t["Status.DisplaySettingsFailed"] = "Impossible d'appliquer les paramètres d'affichage.";
                    _t["Status.PrimarySaved"] = "{0} est maintenant l'écran principal.";
                    _t["UI.FirmwareUpgradeConfirm"] = "Une mise à jour du firmware est disponible pour ce moniteur. Ne pas déconnecter ni éteindre le moniteur pendant la mise à jour. Démarrer la mise à jour maintenant ?";
                    _t["Status.FailedToApplyLayout"] = "Impossible d'enregistrer la disposition.";

                    _t["UI.Engine"] = "Engine";
                    _t["UI.Brightness"] = "Luminosité";
                    _t["UI.Contrast"] = "Contraste";
                    _t["UI.SyncMonitors"] = "Répliquer les paramètres des moniteurs";
                    _t["UI.SyncBnC"] = "Lier la luminosité et le contraste";
                    _t["UI.Auto"] = "Auto";
                    _t["TT.AutoBrightness"] = "Lorsque cette option est activée, MivoTec n'ajuste pas la luminosité de ce moniteur. Utilisez cette option si le moniteur dispose de son propre réglage automatique de la luminosité (capteur de lumière ambiante).";
                    _t["UI.Reset"] = "Réinitialiser";
                    _t["UI.FactoryReset.Title"] = "Réinitialiser la configuration de MivoTec";
                    // The French reset text keeps the same \n\n paragraphs and bullet lines as the
                    // English one, ending with the question "Continuer ?".
                    _t["UI.FactoryReset.Message"] = "Cette opération rétablira les paramètres à la configuration initiale du premier démarrage.\n\n• Le fichier de configuration sera écrasé avec les valeurs par défaut\n• Vos paramètres actuels seront perdus\n\nContinuer ?";

                    _t["UI.EngineOff.Title"] = "Désactiver le moteur ?";
                    _t["UI.EngineOff.Message"] = "MivoTec n'appliquera plus automatiquement les paramètres d'affichage (luminosité, contraste, résolution, fréquence de rafraîchissement, mise à l'échelle) jusqu'à ce que vous le réactiviez.\n\nContinuer ?";

                    _t["UI.ArrangeTitle"] = "Configurer les paramètres d'affichage";
                    _t["UI.ArrangeSubtitle"] = "Utilisez les curseurs pour modifier les paramètres";
                    _t["UI.DetailsAdjustments"] = "Détails & ajustements";
                    _t["UI.WindowsDisplaySettings"] = "Paramètres d'affichage Windows";
                    _t["UI.MonitorLayout"] = "Disposition des écrans";
                    _t["UI.ChooseAlignment"] = "Choisir un préréglage d’alignement";
                    _t["UI.LaptopLeft"] = "Portable à gauche";
                    _t["UI.LaptopCenter"] = "Portable au centre";
                    _t["UI.LaptopRight"] = "Portable à droite";
                    _t["UI.FreeConfig"] = "Configuration libre";
                    _t["UI.Alignment"] = "Alignement vertical";
                    _t["UI.AlignmentSubtitle"] = "Alignement vertical et ordre des écrans";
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

                    _t["TT.Minimize"] = "Réduire";
                    _t["TT.Close"] = "Fermer";
                    _t["TT.AdjustBrightness"] = "Ajustez la luminosité du moniteur affiché ci-dessus.";
                    _t["TT.AdjustContrast"] = "Ajustez le contraste du moniteur affiché ci-dessus.";
                    _t["TT.SetDefaultsLeft"] = "Définissez les valeurs par défaut pour votre moniteur de gauche.";
                    _t["TT.SetDefaultsRight"] = "Définissez les valeurs par défaut pour votre moniteur de droite.";
                    _t["TT.SyncBnC"] = "Définissez la luminosité et le contraste sur la même valeur à l’aide d’un seul curseur.";
                    _t["TT.SyncMonitors"] = "Synchronisez les deux moniteurs afin qu’ils utilisent les mêmes valeurs.";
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

                    // The French side words go into slots that follow the noun, as in "nouveaux
                    // écrans {0}".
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

                    // The French side slot {0} comes after "nouveaux écrans", while English puts
                    // it before "monitors". string.Format does not care where a slot sits in the
                    // text.
                    _t["Status.DefaultsSaved"] = "Valeurs par défaut enregistrées pour les nouveaux écrans {0} (depuis {1}).";
                    _t["Status.DefaultsSavedNoSide"] = "Valeurs par défaut enregistrées pour les nouveaux écrans (depuis {0}).";
                    _t["Status.DefaultsCopyToM2Ok"] = "Valeurs par défaut enregistrées et copiées vers Moniteur 2.";
                    _t["Status.DefaultsCopyToM2Fail"] = "Valeurs par défaut enregistrées pour Moniteur 1, échec de copie vers Moniteur 2.";
                    _t["Status.DefaultsSaveFailed"] = "Échec de l’enregistrement des valeurs par défaut.";

                    // French puts a space before each colon, as in "{2} : {3}". The slot numbers
                    // and the count of six stay the same as in English.
                    _t["Msg.DefaultsSet"] = "Les valeurs par défaut pour les nouveaux écrans {0} ont été définies à partir de :\n\n{1}\n\n{2} : {3}\n{4} : {5}";
                    _t["Msg.DefaultsSetNoSide"] = "Les valeurs par défaut pour les nouveaux écrans ont été définies à partir de :\n\n{0}\n\n{1} : {2}\n{3} : {4}";
                    // End of the French block.
                    break;

                // The Spanish block, reached from "es" and "es-ES"; other Spanish regions become
                // EN in Normalize.
                case "ES":
                    _t["Startup.Starting"] = "Iniciando...";
                    _t["Startup.LoadingConfiguration"] = "Cargando la configuración...";
                    _t["Startup.EngineMode"] = "Modo motor...";
                    _t["Startup.Finalizing"] = "Finalizando...";
                    _t["Startup.Done"] = "Listo.";
                    _t["Startup.Failed"] = "Fallido.";
                    // "Estado: {0}" keeps the single slot, so a status text passed through TF
                    // appears after the colon.
                    _t["UI.StatusPrefix"] = "Estado: {0}";
                    _t["Startup.Step0"] = "Aplicando el idioma...";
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

                    _t["Agent.OpenMivoTec"] = "Abrir MivoTec";
                    _t["Agent.RunEngineNow"] = "Ejecutar Engine ahora";
                    _t["Agent.Exit"] = "Salir";
                    _t["Agent.LicenseExpiring"] = "La licencia de MivoTec caduca en {0} día(s), el {1}.";
                    _t["Agent.LicenseProblem"] = "MivoTec no pudo validar la licencia. Póngase en contacto con el administrador de TI.";

                    _t["UI.RunEngine.Title"] = "¿Aplicar ahora?";
                    _t["UI.RunEngine.Message"] = "Configuración guardada. ¿Aplicarla a las pantallas ahora?";
                    _t["UI.RunEngine.Failed"] = "No se pudo iniciar el Engine.";

                    _t["UI.License.Problem"] = "MivoTec no pudo validar la licencia.\n{0}\n\nPara obtener ayuda, contactar con el administrador de TI o con support@vendor.example.";

                    _t["UI.Layout"] = "Disposición";
                    _t["UI.Primary"] = "Pantalla principal";
                    _t["UI.Monitors"] = "Monitores";
                    // Spanish UI.Laptop is "Portátil", and the same word also appears inside the
                    // three preset labels below.
                    _t["UI.Laptop"] = "Portátil";
                    _t["UI.Advanced"] = "Avanzado";

                    _t["UI.Resolution"] = "Resolución";
                    _t["UI.RefreshRate"] = "Frecuencia";
                    _t["UI.Orientation"] = "Orientación";
                    _t["UI.Scaling"] = "Escala";
                    _t["UI.Recommended"] = "recomendado";

                    _t["UI.SaveApply"] = "Guardar y aplicar";
                    _t["UI.UnsavedChanges"] = "Cambios sin guardar";
                    _t["UI.Unsaved.Title"] = "Cambios sin guardar";
                    _t["UI.Unsaved.Message"] = "Hay cambios de pantalla sin guardar. ¿Guardarlos y aplicarlos ahora?";
                    _t["Status.ChangesApplied"] = "Cambios guardados y enviados al Engine.";
                    _t["Status.SwapPending"] = "El orden de los monitores se intercambiará al aplicar los cambios.";

                    // UI.Yes becomes "Sí"; UI.No stays "No", the same as in English.
                    _t["UI.Yes"] = "Sí";
                    _t["UI.No"] = "No";
                    _t["UI.Cancel"] = "Cancelar";
                    _t["UI.Save"] = "Guardar";
                    _t["UI.Copy"] = "Copiar";
                    _t["UI.Confirm.Title"] = "Confirmar";

                    _t["UI.AutoBrightness.Title"] = "Brillo automático";
                    _t["UI.AutoBrightness.Message"] = "Auto solo funciona en monitores con sensor de luz ambiental y únicamente cuando ese sensor está activado en el menú del propio monitor. De lo contrario, el brillo no se ajusta automáticamente.";
                    _t["UI.Orientation.Landscape"] = "Horizontal";
                    _t["UI.Orientation.Portrait"] = "Vertical";
                    _t["UI.Orientation.LandscapeFlipped"] = "Horizontal (volteada)";
                    _t["UI.Orientation.PortraitFlipped"] = "Vertical (volteada)";
                    // The countdown slot is kept. TF("UI.KeepChanges", 15) under ES gives
                    // "¿Mantener esta configuración de pantalla? Se revertirá en 15 s.".
                    _t["UI.KeepChanges"] = "¿Mantener esta configuración de pantalla? Se revertirá en {0} s.";
                    _t["UI.Keep"] = "Mantener";
                    _t["UI.Revert"] = "Revertir";
                    // The Spanish count text marks the plural with "(es)" and "(s)". With 1 it
                    // reads "1 monitor(es) detectado(s)".
                    _t["UI.MonitorsDetected"] = "{0} monitor(es) detectado(s)";
                    _t["UI.SerialShort"] = "N/S";
                    _t["Status.DisplaySettingsSaved"] = "Configuración de pantalla guardada para {0}.";
                    _t["Status.DisplaySettingsReverted"] = "Configuración de pantalla revertida.";
                    _t["Status.DisplaySettingsFailed"] = "No se pudo aplicar la configuración de pantalla.";
                    _t["Status.PrimarySaved"] = "{0} es ahora la pantalla principal.";
                    _t["UI.FirmwareUpgradeConfirm"] = "Hay una actualización de firmware disponible para este monitor. No desconectar ni apagar el monitor durante la actualización. ¿Iniciar la actualización ahora?";
                    _t["Status.FailedToApplyLayout"] = "No se pudo guardar la disposición.";

                    _t["UI.Engine"] = "Engine";
                    _t["UI.Brightness"] = "Brillo";
                    _t["UI.Contrast"] = "Contraste";
                    _t["UI.SyncMonitors"] = "Replicar ajustes de monitores";
                    _t["UI.SyncBnC"] = "Vincular brillo y contraste";
                    _t["UI.Auto"] = "Auto";
                    _t["TT.AutoBrightness"] = "Cuando está activado, MivoTec no ajusta el brillo de este monitor. Utilice esta opción si el monitor dispone de su propio brillo automático por hardware (sensor de luz ambiental).";
                    _t["UI.Reset"] = "Restablecer";
                    _t["UI.FactoryReset.Title"] = "Restablecer la configuración de MivoTec";
                    _t["UI.FactoryReset.Message"] = "Esto restaurará la configuración al estado inicial del primer inicio.\n\n• El archivo de configuración se sobrescribirá con los valores predeterminados\n• Se perderán sus configuraciones actuales\n\n¿Continuar?";

                    _t["UI.EngineOff.Title"] = "¿Desactivar el motor?";
                    _t["UI.EngineOff.Message"] = "MivoTec dejará de aplicar automáticamente la configuración de pantalla (brillo, contraste, resolución, frecuencia de actualización, escalado) hasta que vuelva a activarlo.\n\n¿Continuar?";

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
                    _t["UI.AlignmentSubtitle"] = "Alineación vertical y orden de los monitores";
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

                    _t["TT.Minimize"] = "Minimizar";
                    _t["TT.Close"] = "Cerrar";
                    _t["TT.AdjustBrightness"] = "Ajuste el brillo del monitor mostrado arriba.";
                    _t["TT.AdjustContrast"] = "Ajuste el contraste del monitor mostrado arriba.";
                    _t["TT.SetDefaultsLeft"] = "Establezca los valores predeterminados para su monitor izquierdo.";
                    _t["TT.SetDefaultsRight"] = "Establezca los valores predeterminados para su monitor derecho.";
                    _t["TT.SyncBnC"] = "Ajuste el brillo y el contraste al mismo valor usando un solo control deslizante.";
                    _t["TT.SyncMonitors"] = "Sincronice ambos monitores para que utilicen los mismos valores.";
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

                    // The Spanish side words are plural, "izquierdos" and "derechos". With ES,
                    // TF("Status.DefaultsSaved", T("Side.Right"), "Monitor 2") gives "Valores
                    // predeterminados guardados para los nuevos monitores derechos (desde Monitor
                    // 2).".
                    _t["Side.Left"] = "izquierdos";
                    _t["Side.Right"] = "derechos";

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

                    // As in French, the side slot {0} follows "nuevos monitores", and the source
                    // stays in {1}.
                    _t["Status.DefaultsSaved"] = "Valores predeterminados guardados para los nuevos monitores {0} (desde {1}).";
                    _t["Status.DefaultsSavedNoSide"] = "Valores predeterminados guardados para los nuevos monitores (desde {0}).";
                    _t["Status.DefaultsCopyToM2Ok"] = "Valores predeterminados guardados y copiados al Monitor 2.";
                    _t["Status.DefaultsCopyToM2Fail"] = "Valores predeterminados guardados para Monitor 1, pero falló la copia al Monitor 2.";
                    _t["Status.DefaultsSaveFailed"] = "No se pudieron guardar los valores predeterminados.";

                    // Six slots in the English order. The colons carry no leading space here,
                    // unlike the French template.
                    _t["Msg.DefaultsSet"] = "Los valores predeterminados para los nuevos monitores {0} se establecieron desde:\n\n{1}\n\n{2}: {3}\n{4}: {5}";
                    _t["Msg.DefaultsSetNoSide"] = "Los valores predeterminados para los nuevos monitores se establecieron desde:\n\n{0}\n\n{1}: {2}\n{3}: {4}";
                    // End of the Spanish block.
                    break;

                // The Italian block, reached from "it" and "it-IT" in any casing.
                case "IT":
                    _t["Startup.Starting"] = "Avvio...";
                    _t["Startup.LoadingConfiguration"] = "Caricamento della configurazione...";
                    _t["Startup.EngineMode"] = "Modalità engine...";
                    _t["Startup.Finalizing"] = "Finalizzazione...";
                    // Italian gives Startup.Done as "Completato." and Startup.Step9 as "Fatto.",
                    // so the two keys, identical in English, show different texts here.
                    _t["Startup.Done"] = "Completato.";
                    _t["Startup.Failed"] = "Non riuscito.";
                    // "Stato: {0}" keeps the single slot.
                    _t["UI.StatusPrefix"] = "Stato: {0}";
                    _t["Startup.Step0"] = "Applicazione della lingua...";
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

                    _t["Agent.OpenMivoTec"] = "Apri MivoTec";
                    _t["Agent.RunEngineNow"] = "Esegui Engine ora";
                    _t["Agent.Exit"] = "Esci";
                    // The Italian sentence marks the plural as "giorno/i" and keeps {0} for the
                    // days and {1} for the date.
                    _t["Agent.LicenseExpiring"] = "La licenza di MivoTec scade tra {0} giorno/i, il {1}.";
                    _t["Agent.LicenseProblem"] = "MivoTec non è riuscito a convalidare la licenza. Contattare l'amministratore IT.";

                    _t["UI.RunEngine.Title"] = "Applicare ora?";
                    _t["UI.RunEngine.Message"] = "Impostazioni salvate. Applicarle ora agli schermi?";
                    _t["UI.RunEngine.Failed"] = "Impossibile avviare l'Engine.";

                    _t["UI.License.Problem"] = "MivoTec non è riuscito a convalidare la licenza.\n{0}\n\nPer assistenza, contattare l'amministratore IT o support@vendor.example.";

                    _t["UI.Layout"] = "Disposizione";
                    _t["UI.Primary"] = "Schermo principale";
                    // Italian uses "Monitor" for UI.Monitors, with no plural ending, and the same
                    // word appears in many texts below.
                    _t["UI.Monitors"] = "Monitor";
                    _t["UI.Laptop"] = "Portatile";
                    _t["UI.Advanced"] = "Avanzate";

                    _t["UI.Resolution"] = "Risoluzione";
                    _t["UI.RefreshRate"] = "Frequenza";
                    _t["UI.Orientation"] = "Orientamento";
                    _t["UI.Scaling"] = "Ridimensionamento";
                    _t["UI.Recommended"] = "consigliato";

                    _t["UI.SaveApply"] = "Salva e applica";
                    _t["UI.UnsavedChanges"] = "Modifiche non salvate";
                    _t["UI.Unsaved.Title"] = "Modifiche non salvate";
                    _t["UI.Unsaved.Message"] = "Ci sono modifiche allo schermo non salvate. Salvarle e applicarle ora?";
                    _t["Status.ChangesApplied"] = "Modifiche salvate e inviate all'Engine.";
                    _t["Status.SwapPending"] = "L'ordine dei monitor verrà invertito all'applicazione delle modifiche.";

                    _t["UI.Yes"] = "Sì";
                    _t["UI.No"] = "No";
                    _t["UI.Cancel"] = "Annulla";
                    _t["UI.Save"] = "Salva";
                    _t["UI.Copy"] = "Copia";
                    _t["UI.Confirm.Title"] = "Conferma";

                    _t["UI.AutoBrightness.Title"] = "Luminosità automatica";
                    _t["UI.AutoBrightness.Message"] = "Auto funziona solo con monitor dotati di sensore di luce ambientale e solo se tale sensore è attivato nel menu del monitor. In caso contrario, la luminosità non si regola automaticamente.";
                    _t["UI.Orientation.Landscape"] = "Orizzontale";
                    _t["UI.Orientation.Portrait"] = "Verticale";
                    _t["UI.Orientation.LandscapeFlipped"] = "Orizzontale (capovolto)";
                    _t["UI.Orientation.PortraitFlipped"] = "Verticale (capovolto)";
                    _t["UI.KeepChanges"] = "Mantenere queste impostazioni dello schermo? Ripristino tra {0} s.";
                    _t["UI.Keep"] = "Mantieni";
                    _t["UI.Revert"] = "Ripristina";
                    // The Italian count text has no bracketed plural. TF("UI.MonitorsDetected", 2)
                    // gives "2 monitor rilevati", and a count of 1 uses the same wording.
                    _t["UI.MonitorsDetected"] = "{0} monitor rilevati";
                    _t["UI.SerialShort"] = "S/N";
                    _t["Status.DisplaySettingsSaved"] = "Impostazioni dello schermo salvate per {0}.";
                    _t["Status.DisplaySettingsReverted"] = "Impostazioni dello schermo ripristinate.";
                    _t["Status.DisplaySettingsFailed"] = "Impossibile applicare le impostazioni dello schermo.";
                    _t["Status.PrimarySaved"] = "{0} è ora lo schermo principale.";
                    _t["UI.FirmwareUpgradeConfirm"] = "È disponibile un aggiornamento del firmware per questo monitor. Non scollegare né spegnere il monitor durante l'aggiornamento. Avviare l'aggiornamento ora?";
                    _t["Status.FailedToApplyLayout"] = "Impossibile salvare la disposizione.";

                    _t["UI.Engine"] = "Engine";
                    _t["UI.Brightness"] = "Luminosità";
                    _t["UI.Contrast"] = "Contrasto";
                    _t["UI.SyncMonitors"] = "Replica impostazioni monitor";
                    _t["UI.SyncBnC"] = "Collega luminosità e contrasto";
                    _t["UI.Auto"] = "Auto";
                    _t["TT.AutoBrightness"] = "Se attivata, MivoTec non regolerà la luminosità di questo monitor. Utilizzare questa opzione se il monitor dispone di una propria regolazione automatica della luminosità (sensore di luce ambientale).";
                    _t["UI.Reset"] = "Ripristina";
                    _t["UI.FactoryReset.Title"] = "Ripristina la configurazione di MivoTec";
                    _t["UI.FactoryReset.Message"] = "Questa operazione ripristinerà le impostazioni alla configurazione iniziale del primo avvio.\n\n• Il file di configurazione verrà sovrascritto con i valori predefiniti\n• Le impostazioni attuali andranno perse\n\nContinuare?";

                    _t["UI.EngineOff.Title"] = "Disattivare il motore?";
                    _t["UI.EngineOff.Message"] = "MivoTec smetterà di applicare automaticamente le impostazioni dello schermo (luminosità, contrasto, risoluzione, frequenza di aggiornamento, scaling) finché non lo riattivi.\n\nContinuare?";

                    _t["UI.ArrangeTitle"] = "Configura le impostazioni dello schermo";
                    _t["UI.ArrangeSubtitle"] = "Usa i cursori per modificare le impostazioni";
                    _t["UI.DetailsAdjustments"] = "Dettagli & regolazioni";
                    _t["UI.WindowsDisplaySettings"] = "Impostazioni schermo di Windows";
                    _t["UI.MonitorLayout"] = "Disposizione dei monitor";
                    _t["UI.ChooseAlignment"] = "Scegli un preset di allineamento";
                    _t["UI.LaptopLeft"] = "Laptop a sinistra";
                    _t["UI.LaptopCenter"] = "Laptop al centro";
                    _t["UI.LaptopRight"] = "Laptop a destra";
                    _t["UI.FreeConfig"] = "Configurazione libera";
                    _t["UI.Alignment"] = "Allineamento verticale";
                    _t["UI.AlignmentSubtitle"] = "Allineamento verticale e ordine dei monitor";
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

                    _t["TT.Minimize"] = "Riduci a icona";
                    _t["TT.Close"] = "Chiudi";
                    _t["TT.AdjustBrightness"] = "Regola la luminosità del monitor mostrato sopra.";
                    _t["TT.AdjustContrast"] = "Regola il contrasto del monitor mostrato sopra.";
                    _t["TT.SetDefaultsLeft"] = "Imposta i valori predefiniti per il monitor sinistro.";
                    _t["TT.SetDefaultsRight"] = "Imposta i valori predefiniti per il monitor destro.";
                    _t["TT.SyncBnC"] = "Imposta luminosità e contrasto sullo stesso valore usando un solo cursore.";
                    _t["TT.SyncMonitors"] = "Sincronizza entrambi i monitor in modo che utilizzino gli stessi valori.";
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

                    // The Italian side words are the plural forms "sinistri" and "destri",
                    // inserted after "nuovi monitor" in Status.DefaultsSaved and Msg.DefaultsSet.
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

                    // The Italian template keeps the side word in {0} and the source in {1}.
                    _t["Status.DefaultsSaved"] = "Valori predefiniti salvati per i nuovi monitor {0} (da {1}).";
                    _t["Status.DefaultsSavedNoSide"] = "Valori predefiniti salvati per i nuovi monitor (da {0}).";
                    _t["Status.DefaultsCopyToM2Ok"] = "Valori predefiniti salvati e copiati su Monitor 2.";
                    _t["Status.DefaultsCopyToM2Fail"] = "Valori predefiniti salvati per Monitor 1, copia su Monitor 2 non riuscita.";
                    _t["Status.DefaultsSaveFailed"] = "Impossibile salvare i valori predefiniti.";

                    // Six slots in the English order; the NoSide variant below has five.
                    _t["Msg.DefaultsSet"] = "I valori predefiniti per i nuovi monitor {0} sono stati impostati da:\n\n{1}\n\n{2}: {3}\n{4}: {5}";
                    _t["Msg.DefaultsSetNoSide"] = "I valori predefiniti per i nuovi monitor sono stati impostati da:\n\n{0}\n\n{1}: {2}\n{3}: {4}";
                    // End of the Italian block.
                    break;

                // The Dutch block, reached from "NL", "NL-NL", "NL-BE" and "NL_BE" in any casing.
                case "NL":
                    _t["Startup.Starting"] = "Starten...";
                    _t["Startup.LoadingConfiguration"] = "Configuratie laden...";
                    _t["Startup.EngineMode"] = "Engine-modus...";
                    _t["Startup.Finalizing"] = "Afronden...";
                    _t["Startup.Done"] = "Gereed.";
                    _t["Startup.Failed"] = "Mislukt.";
                    // The same text as English, rewritten in this block; the slot is unchanged.
                    _t["UI.StatusPrefix"] = "Status: {0}";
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

                    _t["Agent.OpenMivoTec"] = "MivoTec openen";
                    _t["Agent.RunEngineNow"] = "Engine nu uitvoeren";
                    _t["Agent.Exit"] = "Afsluiten";
                    _t["Agent.LicenseExpiring"] = "De MivoTec-licentie verloopt over {0} dag(en), op {1}.";
                    _t["Agent.LicenseProblem"] = "MivoTec kon de licentie niet valideren. Neem contact op met de IT-beheerder.";

                    _t["UI.RunEngine.Title"] = "Nu toepassen?";
                    _t["UI.RunEngine.Message"] = "Instellingen opgeslagen. Nu toepassen op de beeldschermen?";
                    _t["UI.RunEngine.Failed"] = "De Engine kon niet worden gestart.";

                    _t["UI.License.Problem"] = "MivoTec kon de licentie niet valideren.\n{0}\n\nVoor hulp: neem contact op met de IT-beheerder of support@vendor.example.";

                    _t["UI.Layout"] = "Indeling";
                    _t["UI.Primary"] = "Hoofdbeeldscherm";
                    _t["UI.Monitors"] = "Monitoren";
                    _t["UI.Laptop"] = "Laptop";
                    _t["UI.Advanced"] = "Geavanceerd";

                    _t["UI.Resolution"] = "Resolutie";
                    _t["UI.RefreshRate"] = "Frequentie";
                    // Dutch UI.Orientation is "Stand". The four orientation values below use
                    // "Liggend" and "Staand".
                    _t["UI.Orientation"] = "Stand";
                    _t["UI.Scaling"] = "Schaal";
                    _t["UI.Recommended"] = "aanbevolen";

                    _t["UI.SaveApply"] = "Opslaan & toepassen";
                    _t["UI.UnsavedChanges"] = "Niet-opgeslagen wijzigingen";
                    _t["UI.Unsaved.Title"] = "Niet-opgeslagen wijzigingen";
                    _t["UI.Unsaved.Message"] = "Er zijn niet-opgeslagen beeldschermwijzigingen. Nu opslaan en toepassen?";
                    _t["Status.ChangesApplied"] = "Wijzigingen opgeslagen en doorgegeven aan de Engine.";
                    _t["Status.SwapPending"] = "De monitorvolgorde wordt omgedraaid bij het toepassen.";

                    // The Dutch dialog words. UI.Cancel here is "Annuleren", the same text this
                    // block gives UI.SaveScope.Disregard.
                    _t["UI.Yes"] = "Ja";
                    _t["UI.No"] = "Nee";
                    _t["UI.Cancel"] = "Annuleren";
                    _t["UI.Save"] = "Opslaan";
                    _t["UI.Copy"] = "Kopiëren";
                    _t["UI.Confirm.Title"] = "Bevestigen";

                    _t["UI.AutoBrightness.Title"] = "Automatische helderheid";
                    _t["UI.AutoBrightness.Message"] = "Auto werkt alleen bij monitoren met een omgevingslichtsensor, en alleen als die sensor in het menu van de monitor is ingeschakeld. Zonder sensor wordt de helderheid niet automatisch aangepast.";
                    _t["UI.Orientation.Landscape"] = "Liggend";
                    _t["UI.Orientation.Portrait"] = "Staand";
                    _t["UI.Orientation.LandscapeFlipped"] = "Liggend (gespiegeld)";
                    _t["UI.Orientation.PortraitFlipped"] = "Staand (gespiegeld)";
                    // The countdown slot is kept. TF("UI.KeepChanges", 10) under NL gives "Deze
                    // beeldscherminstellingen behouden? Herstel over 10 s.".
                    _t["UI.KeepChanges"] = "Deze beeldscherminstellingen behouden? Herstel over {0} s.";
                    _t["UI.Keep"] = "Behouden";
                    _t["UI.Revert"] = "Herstellen";
                    // Dutch marks the plural with "(en)"; the count goes into {0}.
                    _t["UI.MonitorsDetected"] = "{0} monitor(en) gedetecteerd";
                    _t["UI.SerialShort"] = "S/N";
                    _t["Status.DisplaySettingsSaved"] = "Beeldscherminstellingen opgeslagen voor {0}.";
                    _t["Status.DisplaySettingsReverted"] = "Beeldscherminstellingen hersteld.";
                    _t["Status.DisplaySettingsFailed"] = "De beeldscherminstellingen konden niet worden toegepast.";
                    _t["Status.PrimarySaved"] = "{0} is nu het hoofdbeeldscherm.";
                    _t["UI.FirmwareUpgradeConfirm"] = "Er is een firmware-update beschikbaar voor deze monitor. De monitor tijdens de update niet loskoppelen of uitschakelen. Update nu starten?";
                    _t["Status.FailedToApplyLayout"] = "De indeling kon niet worden opgeslagen.";

                    _t["UI.Engine"] = "Engine";
                    _t["UI.Brightness"] = "Helderheid";
                    _t["UI.Contrast"] = "Contrast";
                    _t["UI.SyncMonitors"] = "Monitorinstellingen spiegelen";
                    _t["UI.SyncBnC"] = "Helderheid en contrast koppelen";
                    _t["UI.Auto"] = "Auto";
                    _t["TT.AutoBrightness"] = "Indien ingeschakeld, past MivoTec de helderheid van deze monitor niet aan. Gebruik dit wanneer de monitor over een eigen hardwarematige automatische helderheidsregeling beschikt (omgevingslichtsensor).";
                    // Dutch UI.Reset is "Reset", the same text as English.
                    _t["UI.Reset"] = "Reset";
                    _t["UI.FactoryReset.Title"] = "MivoTec-configuratie resetten";
                    _t["UI.FactoryReset.Message"] = "Hiermee worden de instellingen teruggezet naar de oorspronkelijke configuratie bij eerste gebruik.\n\n• Het configuratiebestand wordt overschreven met standaardwaarden\n• Uw huidige instellingen gaan verloren\n\nDoorgaan?";

                    _t["UI.EngineOff.Title"] = "Engine uitschakelen?";
                    _t["UI.EngineOff.Message"] = "MivoTec past dan geen beeldscherminstellingen (helderheid, contrast, resolutie, ververssnelheid, scaling) meer automatisch toe, totdat je 'm weer aanzet.\n\nDoorgaan?";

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
                    _t["UI.AlignmentSubtitle"] = "Verticale uitlijning en volgorde van de beeldschermen";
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

                    // The Dutch side words "linker" and "rechter" go into the "nieuwe {0}
                    // monitoren" slot of Status.DefaultsSaved and Msg.DefaultsSet.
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

                    // The Dutch template keeps the side word in {0} and the source in {1}.
                    _t["Status.DefaultsSaved"] = "Standaardwaarden opgeslagen voor nieuwe {0} monitoren (van {1}).";
                    _t["Status.DefaultsSavedNoSide"] = "Standaardwaarden opgeslagen voor nieuwe monitoren (van {0}).";
                    _t["Status.DefaultsCopyToM2Ok"] = "Standaardwaarden opgeslagen en gekopieerd naar Monitor 2.";
                    _t["Status.DefaultsCopyToM2Fail"] = "Standaardwaarden voor Monitor 1 opgeslagen, maar kopiëren naar Monitor 2 mislukt.";
                    _t["Status.DefaultsSaveFailed"] = "Opslaan van standaardwaarden is mislukt.";

                    // Six slots in the English order; the NoSide variant below has five.
                    _t["Msg.DefaultsSet"] = "Standaardwaarden voor nieuwe {0} monitoren zijn overgenomen van:\n\n{1}\n\n{2}: {3}\n{4}: {5}";
                    _t["Msg.DefaultsSetNoSide"] = "Standaardwaarden voor nieuwe monitoren zijn overgenomen van:\n\n{0}\n\n{1}: {2}\n{3}: {4}";
                    // End of the Dutch block.
                    break;

                // The Danish block, under the internal label DK, reached from "DA", "DA-DK" and
                // "DK".
                case "DK":
                    _t["Startup.Starting"] = "Starter...";
                    _t["Startup.LoadingConfiguration"] = "Indlæser konfiguration...";
                    _t["Startup.EngineMode"] = "Engine-tilstand...";
                    _t["Startup.Finalizing"] = "Færdiggør...";
                    _t["Startup.Done"] = "Færdig.";
                    _t["Startup.Failed"] = "Mislykkedes.";
                    _t["UI.StatusPrefix"] = "Status: {0}";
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

                    _t["Agent.OpenMivoTec"] = "Åbn MivoTec";
                    _t["Agent.RunEngineNow"] = "Kør Engine nu";
                    _t["Agent.Exit"] = "Afslut";
                    // Danish marks the plural as "dag(e)" and keeps {0} for the days and {1} for
                    // the date.
                    _t["Agent.LicenseExpiring"] = "MivoTec-licensen udløber om {0} dag(e), den {1}.";
                    _t["Agent.LicenseProblem"] = "MivoTec kunne ikke validere licensen. Kontakt IT-administratoren.";

                    _t["UI.RunEngine.Title"] = "Anvend nu?";
                    _t["UI.RunEngine.Message"] = "Indstillingerne er gemt. Anvend dem på skærmene nu?";
                    _t["UI.RunEngine.Failed"] = "Engine kunne ikke startes.";

                    _t["UI.License.Problem"] = "MivoTec kunne ikke validere licensen.\n{0}\n\nKontakt IT-administratoren eller support@vendor.example for hjælp.";

                    // Danish UI.Layout is "Layout", the same text as English.
                    _t["UI.Layout"] = "Layout";
                    _t["UI.Primary"] = "Primær skærm";
                    _t["UI.Monitors"] = "Skærme";
                    _t["UI.Laptop"] = "Bærbar";
                    _t["UI.Advanced"] = "Avanceret";

                    _t["UI.Resolution"] = "Opløsning";
                    _t["UI.RefreshRate"] = "Frekvens";
                    _t["UI.Orientation"] = "Retning";
                    _t["UI.Scaling"] = "Skalering";
                    _t["UI.Recommended"] = "anbefalet";

                    _t["UI.SaveApply"] = "Gem og anvend";
                    _t["UI.UnsavedChanges"] = "Ikke-gemte ændringer";
                    _t["UI.Unsaved.Title"] = "Ikke-gemte ændringer";
                    _t["UI.Unsaved.Message"] = "Der er ikke-gemte skærmændringer. Gem og anvend dem nu?";
                    _t["Status.ChangesApplied"] = "Ændringer gemt og sendt til Engine.";
                    _t["Status.SwapPending"] = "Skærmrækkefølgen byttes, når ændringerne anvendes.";

                    _t["UI.Yes"] = "Ja";
                    _t["UI.No"] = "Nej";
                    _t["UI.Cancel"] = "Annuller";
                    _t["UI.Save"] = "Gem";
                    _t["UI.Copy"] = "Kopiér";
                    _t["UI.Confirm.Title"] = "Bekræft";

                    _t["UI.AutoBrightness.Title"] = "Automatisk lysstyrke";
                    _t["UI.AutoBrightness.Message"] = "Auto virker kun på skærme med en omgivelseslyssensor, og kun når sensoren er slået til i skærmens egen menu. Ellers justeres lysstyrken ikke automatisk.";
                    _t["UI.Orientation.Landscape"] = "Liggende";
                    _t["UI.Orientation.Portrait"] = "Stående";
                    _t["UI.Orientation.LandscapeFlipped"] = "Liggende (vendt)";
                    _t["UI.Orientation.PortraitFlipped"] = "Stående (vendt)";
                    _t["UI.KeepChanges"] = "Beholde disse skærmindstillinger? Gendannes om {0} s.";
                    _t["UI.Keep"] = "Behold";
                    _t["UI.Revert"] = "Gendan";
                    // Danish marks the plural as "skærm(e)"; the count goes into {0}.
                    _t["UI.MonitorsDetected"] = "{0} skærm(e) fundet";
                    _t["UI.SerialShort"] = "S/N";
                    _t["Status.DisplaySettingsSaved"] = "Skærmindstillinger gemt for {0}.";
                    _t["Status.DisplaySettingsReverted"] = "Skærmindstillinger gendannet.";
                    _t["Status.DisplaySettingsFailed"] = "Skærmindstillingerne kunne ikke anvendes.";
                    _t["Status.PrimarySaved"] = "{0} er nu den primære skærm.";
                    _t["UI.FirmwareUpgradeConfirm"] = "Der er en firmwareopdatering til denne skærm. Skærmen må ikke frakobles eller slukkes under opdateringen. Start opdateringen nu?";
                    _t["Status.FailedToApplyLayout"] = "Layoutet kunne ikke gemmes.";

                    _t["UI.Engine"] = "Engine";
                    _t["UI.Brightness"] = "Lysstyrke";
                    _t["UI.Contrast"] = "Kontrast";
                    _t["UI.SyncMonitors"] = "Spejl skærmindstillinger";
                    _t["UI.SyncBnC"] = "Koble lysstyrke og kontrast";
                    _t["UI.Auto"] = "Auto";
                    _t["TT.AutoBrightness"] = "Når denne funktion er aktiveret, justerer MivoTec ikke lysstyrken på denne skærm. Brug denne indstilling, hvis skærmen har sin egen automatiske lysstyrkeregulering (lyssensor).";
                    _t["UI.Reset"] = "Nulstil";
                    _t["UI.FactoryReset.Title"] = "Nulstil MivoTec-konfiguration";
                    // The Danish reset text uses the same \n\n paragraphs and bullet lines as the
                    // English one.
                    _t["UI.FactoryReset.Message"] = "Dette vil gendanne indstillingerne til den oprindelige førstegangs-konfiguration.\n\n• Konfigurationsfilen vil blive overskrevet med standardværdier\n• Dine nuværende indstillinger vil gå tabt\n\nFortsætte?";

                    _t["UI.EngineOff.Title"] = "Slå Engine fra?";
                    _t["UI.EngineOff.Message"] = "MivoTec anvender derefter ikke længere automatisk skærmindstillinger (lysstyrke, kontrast, opløsning, opdateringsfrekvens, skalering), før du slår den til igen.\n\nFortsætte?";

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
                    _t["UI.AlignmentSubtitle"] = "Lodret justering og skærmrækkefølge";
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

                    // The Danish side words "venstre" and "højre" go into the "nye {0} skærme"
                    // slot.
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

                    // The Danish template keeps the side word in {0} and the source in {1}.
                    _t["Status.DefaultsSaved"] = "Standardværdier gemt for nye {0} skærme (fra {1}).";
                    _t["Status.DefaultsSavedNoSide"] = "Standardværdier gemt for nye skærme (fra {0}).";
                    _t["Status.DefaultsCopyToM2Ok"] = "Standardværdier gemt og kopieret til Skærm 2.";
                    _t["Status.DefaultsCopyToM2Fail"] = "Standardværdier gemt for Skærm 1, men kopiering til Skærm 2 mislykkedes.";
                    _t["Status.DefaultsSaveFailed"] = "Kunne ikke gemme standardværdier.";

                    // Six slots in the English order; the NoSide variant below has five.
                    _t["Msg.DefaultsSet"] = "Standardværdier for nye {0} skærme blev sat ud fra:\n\n{1}\n\n{2}: {3}\n{4}: {5}";
                    _t["Msg.DefaultsSetNoSide"] = "Standardværdier for nye skærme blev sat ud fra:\n\n{0}\n\n{1}: {2}\n{3}: {4}";
                    // End of the Danish block.
                    break;

                // The Swedish block, under the internal label SE, reached from "SV", "SV-SE" and
                // "SE".
                case "SE":
                    _t["Startup.Starting"] = "Startar...";
                    _t["Startup.LoadingConfiguration"] = "Läser in konfiguration...";
                    _t["Startup.EngineMode"] = "Engine-läge...";
                    _t["Startup.Finalizing"] = "Slutför...";
                    _t["Startup.Done"] = "Klart.";
                    _t["Startup.Failed"] = "Misslyckades.";
                    _t["UI.StatusPrefix"] = "Status: {0}";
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

                    _t["Agent.OpenMivoTec"] = "Öppna MivoTec";
                    _t["Agent.RunEngineNow"] = "Kör Engine nu";
                    _t["Agent.Exit"] = "Avsluta";
                    // Swedish marks the plural as "dag(ar)" and keeps {0} for the days and {1} for
                    // the date.
                    _t["Agent.LicenseExpiring"] = "MivoTec-licensen går ut om {0} dag(ar), den {1}.";
                    _t["Agent.LicenseProblem"] = "MivoTec kunde inte validera licensen. Kontakta IT-administratören.";

                    _t["UI.RunEngine.Title"] = "Verkställ nu?";
                    _t["UI.RunEngine.Message"] = "Inställningarna har sparats. Verkställ dem på skärmarna nu?";
                    _t["UI.RunEngine.Failed"] = "Engine kunde inte startas.";

                    _t["UI.License.Problem"] = "MivoTec kunde inte validera licensen.\n{0}\n\nKontakta IT-administratören eller support@vendor.example för hjälp.";

                    _t["UI.Layout"] = "Layout";
                    _t["UI.Primary"] = "Huvudskärm";
                    // Swedish UI.Monitors is "Bildskärmar", while many texts below say "skärm" or
                    // "skärmar". Each key is translated on its own.
                    _t["UI.Monitors"] = "Bildskärmar";
                    _t["UI.Laptop"] = "Bärbar dator";
                    _t["UI.Advanced"] = "Avancerat";

                    _t["UI.Resolution"] = "Upplösning";
                    _t["UI.RefreshRate"] = "Frekvens";
                    _t["UI.Orientation"] = "Orientering";
                    _t["UI.Scaling"] = "Skalning";
                    _t["UI.Recommended"] = "rekommenderas";

                    _t["UI.SaveApply"] = "Spara och verkställ";
                    _t["UI.UnsavedChanges"] = "Osparade ändringar";
                    _t["UI.Unsaved.Title"] = "Osparade ändringar";
                    _t["UI.Unsaved.Message"] = "Det finns osparade skärmändringar. Spara och verkställ dem nu?";
                    _t["Status.ChangesApplied"] = "Ändringarna sparades och skickades till Engine.";
                    _t["Status.SwapPending"] = "Bildskärmsordningen byts när ändringarna verkställs.";

                    _t["UI.Yes"] = "Ja";
                    _t["UI.No"] = "Nej";
                    _t["UI.Cancel"] = "Avbryt";
                    _t["UI.Save"] = "Spara";
                    _t["UI.Copy"] = "Kopiera";
                    _t["UI.Confirm.Title"] = "Bekräfta";

                    _t["UI.AutoBrightness.Title"] = "Automatisk ljusstyrka";
                    _t["UI.AutoBrightness.Message"] = "Auto fungerar bara på bildskärmar med en omgivningsljussensor, och bara när sensorn är påslagen i bildskärmens egen meny. Annars justeras ljusstyrkan inte automatiskt.";
                    _t["UI.Orientation.Landscape"] = "Liggande";
                    _t["UI.Orientation.Portrait"] = "Stående";
                    _t["UI.Orientation.LandscapeFlipped"] = "Liggande (vänd)";
                    _t["UI.Orientation.PortraitFlipped"] = "Stående (vänd)";
                    _t["UI.KeepChanges"] = "Behåll dessa skärminställningar? Återställs om {0} s.";
                    _t["UI.Keep"] = "Behåll";
                    _t["UI.Revert"] = "Återställ";
                    // Swedish marks the plural as "bildskärm(ar)"; the count goes into {0}.
                    _t["UI.MonitorsDetected"] = "{0} bildskärm(ar) hittades";
                    _t["UI.SerialShort"] = "S/N";
                    _t["Status.DisplaySettingsSaved"] = "Skärminställningar sparade för {0}.";
                    _t["Status.DisplaySettingsReverted"] = "Skärminställningar återställda.";
                    _t["Status.DisplaySettingsFailed"] = "Skärminställningarna kunde inte tillämpas.";
                    _t["Status.PrimarySaved"] = "{0} är nu huvudskärmen.";
                    _t["UI.FirmwareUpgradeConfirm"] = "En firmwareuppdatering finns för den här bildskärmen. Koppla inte från eller stäng av bildskärmen under uppdateringen. Starta uppdateringen nu?";
                    _t["Status.FailedToApplyLayout"] = "Layouten kunde inte sparas.";

                    _t["UI.Engine"] = "Engine";
                    _t["UI.Brightness"] = "Ljusstyrka";
                    _t["UI.Contrast"] = "Kontrast";
                    _t["UI.SyncMonitors"] = "Spegla skärminställningar";
                    _t["UI.SyncBnC"] = "Länka ljusstyrka och kontrast";
                    _t["UI.Auto"] = "Auto";
                    _t["TT.AutoBrightness"] = "När detta är aktiverat justerar MivoTec inte ljusstyrkan för den här skärmen. Använd detta om skärmen har sin egen automatiska ljusstyrkereglering (omgivningsljussensor).";
                    _t["UI.Reset"] = "Återställ";
                    _t["UI.FactoryReset.Title"] = "Återställ MivoTec-konfiguration";
                    _t["UI.FactoryReset.Message"] = "Detta återställer inställningarna till den ursprungliga konfigurationen vid första start.\n\n• Konfigurationsfilen skrivs över med standardvärden\n• Dina nuvarande inställningar går förlorade\n\nFortsätta?";

                    _t["UI.EngineOff.Title"] = "Stänga av Engine?";
                    _t["UI.EngineOff.Message"] = "MivoTec kommer då inte längre automatiskt tillämpa skärminställningar (ljusstyrka, kontrast, upplösning, uppdateringsfrekvens, skalning) förrän du slår på den igen.\n\nFortsätta?";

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
                    _t["UI.AlignmentSubtitle"] = "Vertikal justering och skärmordning";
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

                    // The Swedish side words are "vänstra" and "högra", inserted into "nya {0}
                    // skärmar".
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

                    // The Swedish template keeps the side word in {0} and the source in {1}.
                    _t["Status.DefaultsSaved"] = "Standardvärden sparade för nya {0} skärmar (från {1}).";
                    _t["Status.DefaultsSavedNoSide"] = "Standardvärden sparade för nya skärmar (från {0}).";
                    _t["Status.DefaultsCopyToM2Ok"] = "Standardvärden sparade och kopierade till Skärm 2.";
                    _t["Status.DefaultsCopyToM2Fail"] = "Standardvärden sparade för Skärm 1, men kopiering till Skärm 2 misslyckades.";
                    _t["Status.DefaultsSaveFailed"] = "Det gick inte att spara standardvärden.";

                    // Six slots in the English order; the NoSide variant below has five.
                    _t["Msg.DefaultsSet"] = "Standardvärden för nya {0} skärmar sattes från:\n\n{1}\n\n{2}: {3}\n{4}: {5}";
                    _t["Msg.DefaultsSetNoSide"] = "Standardvärden för nya skärmar sattes från:\n\n{0}\n\n{1}: {2}\n{3}: {4}";
                    // End of the Swedish block.
                    break;

                // The Norwegian block, reached from "NB", "NB-NO", "NN", "NN-NO" and "NO". Both
                // written forms therefore get this one set of texts.
                case "NO":
                    _t["Startup.Starting"] = "Starter...";
                    _t["Startup.LoadingConfiguration"] = "Laster inn konfigurasjon...";
                    _t["Startup.EngineMode"] = "Engine-modus...";
                    _t["Startup.Finalizing"] = "Fullfører...";
                    _t["Startup.Done"] = "Ferdig.";
                    _t["Startup.Failed"] = "Mislyktes.";
                    _t["UI.StatusPrefix"] = "Status: {0}";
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

                    _t["Agent.OpenMivoTec"] = "Åpne MivoTec";
                    _t["Agent.RunEngineNow"] = "Kjør Engine nå";
                    _t["Agent.Exit"] = "Avslutt";
                    // Norwegian marks the plural as "dag(er)" and keeps {0} for the days and {1}
                    // for the date.
                    _t["Agent.LicenseExpiring"] = "MivoTec-lisensen utløper om {0} dag(er), den {1}.";
                    _t["Agent.LicenseProblem"] = "MivoTec kunne ikke validere lisensen. Kontakt IT-administratoren.";

                    _t["UI.RunEngine.Title"] = "Bruk nå?";
                    _t["UI.RunEngine.Message"] = "Innstillingene er lagret. Bruke dem på skjermene nå?";
                    _t["UI.RunEngine.Failed"] = "Engine kunne ikke startes.";

                    _t["UI.License.Problem"] = "MivoTec kunne ikke validere lisensen.\n{0}\n\nKontakt IT-administratoren eller support@vendor.example for hjelp.";

                    _t["UI.Layout"] = "Oppsett";
                    _t["UI.Primary"] = "Hovedskjerm";
                    _t["UI.Monitors"] = "Skjermer";
                    _t["UI.Laptop"] = "Bærbar";
                    _t["UI.Advanced"] = "Avansert";

                    _t["UI.Resolution"] = "Oppløsning";
                    _t["UI.RefreshRate"] = "Frekvens";
                    _t["UI.Orientation"] = "Retning";
                    _t["UI.Scaling"] = "Skalering";
                    _t["UI.Recommended"] = "anbefalt";

                    _t["UI.SaveApply"] = "Lagre og bruk";
                    _t["UI.UnsavedChanges"] = "Ulagrede endringer";
                    _t["UI.Unsaved.Title"] = "Ulagrede endringer";
                    _t["UI.Unsaved.Message"] = "Det finnes ulagrede skjermendringer. Lagre og bruke dem nå?";
                    _t["Status.ChangesApplied"] = "Endringene er lagret og sendt til Engine.";
                    _t["Status.SwapPending"] = "Skjermrekkefølgen byttes når endringene brukes.";

                    _t["UI.Yes"] = "Ja";
                    _t["UI.No"] = "Nei";
                    _t["UI.Cancel"] = "Avbryt";
                    _t["UI.Save"] = "Lagre";
                    _t["UI.Copy"] = "Kopier";
                    _t["UI.Confirm.Title"] = "Bekreft";

                    _t["UI.AutoBrightness.Title"] = "Automatisk lysstyrke";
                    _t["UI.AutoBrightness.Message"] = "Auto fungerer bare på skjermer med en omgivelseslyssensor, og bare når sensoren er slått på i skjermens egen meny. Ellers justeres ikke lysstyrken automatisk.";
                    _t["UI.Orientation.Landscape"] = "Liggende";
                    _t["UI.Orientation.Portrait"] = "Stående";
                    _t["UI.Orientation.LandscapeFlipped"] = "Liggende (snudd)";
                    _t["UI.Orientation.PortraitFlipped"] = "Stående (snudd)";
                    _t["UI.KeepChanges"] = "Beholde disse skjerminnstillingene? Tilbakestilles om {0} s.";
                    _t["UI.Keep"] = "Behold";
                    _t["UI.Revert"] = "Tilbakestill";
                    // Norwegian marks the plural as "skjerm(er)"; the count goes into {0}.
                    _t["UI.MonitorsDetected"] = "{0} skjerm(er) funnet";
                    _t["UI.SerialShort"] = "S/N";
                    _t["Status.DisplaySettingsSaved"] = "Skjerminnstillinger lagret for {0}.";
                    _t["Status.DisplaySettingsReverted"] = "Skjerminnstillinger tilbakestilt.";
                    _t["Status.DisplaySettingsFailed"] = "Skjerminnstillingene kunne ikke brukes.";
                    _t["Status.PrimarySaved"] = "{0} er nå hovedskjermen.";
                    // The Norwegian firmware texts use "fastvare" in UI.FirmwareUpgradeConfirm and
                    // in the two firmware status lines below.
                    _t["UI.FirmwareUpgradeConfirm"] = "En fastvareoppdatering er tilgjengelig for denne skjermen. Skjermen må ikke kobles fra eller slås av under oppdateringen. Starte oppdateringen nå?";
                    _t["Status.FailedToApplyLayout"] = "Oppsettet kunne ikke lagres.";

                    _t["UI.Engine"] = "Engine";
                    _t["UI.Brightness"] = "Lysstyrke";
                    _t["UI.Contrast"] = "Kontrast";
                    _t["UI.SyncMonitors"] = "Speil skjerminnstillinger";
                    _t["UI.SyncBnC"] = "Koble lysstyrke og kontrast";
                    _t["UI.Auto"] = "Auto";
                    _t["TT.AutoBrightness"] = "Når dette er aktivert, justerer ikke MivoTec lysstyrken på denne skjermen. Bruk dette hvis skjermen har sin egen automatiske lysstyrkeregulering (omgivelseslyssensor).";
                    _t["UI.Reset"] = "Tilbakestill";
                    _t["UI.FactoryReset.Title"] = "Tilbakestill MivoTec-konfigurasjonen";
                    _t["UI.FactoryReset.Message"] = "Dette vil gjenopprette innstillingene til den opprinnelige førstegangs-konfigurasjonen.\n\n• Konfigurasjonsfilen vil bli overskrevet med standardverdier\n• Dine nåværende innstillinger vil gå tapt\n\nFortsette?";

                    _t["UI.EngineOff.Title"] = "Slå av Engine?";
                    _t["UI.EngineOff.Message"] = "MivoTec vil da ikke lenger automatisk bruke skjerminnstillinger (lysstyrke, kontrast, oppløsning, oppdateringsfrekvens, skalering) før du slår den på igjen.\n\nFortsette?";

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
                    _t["UI.AlignmentSubtitle"] = "Vertikal justering og skjermrekkefølge";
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
                    _t["UI.FirmwareUpgradeAvailable"] = "En fastvareoppdatering er tilgjengelig for denne skjermen.";
                    _t["UI.FirmwareUpToDate"] = "Denne skjermen har allerede riktig fastvareversjon.";
                    _t["UI.FirmwareUpdate"] = "Oppdater";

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

                    // The Norwegian side words "venstre" and "høyre" go into the "nye {0}
                    // skjermer" slot.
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

                    // The Norwegian template keeps the side word in {0} and the source in {1}.
                    _t["Status.DefaultsSaved"] = "Standardverdier lagret for nye {0} skjermer (fra {1}).";
                    _t["Status.DefaultsSavedNoSide"] = "Standardverdier lagret for nye skjermer (fra {0}).";
                    _t["Status.DefaultsCopyToM2Ok"] = "Standardverdier lagret og kopiert til Skjerm 2.";
                    _t["Status.DefaultsCopyToM2Fail"] = "Standardverdier lagret for Skjerm 1, men kopiering til Skjerm 2 mislyktes.";
                    _t["Status.DefaultsSaveFailed"] = "Kunne ikke lagre standardverdier.";

                    // Six slots in the English order; the NoSide variant below has five.
                    _t["Msg.DefaultsSet"] = "Standardverdier for nye {0} skjermer ble satt fra:\n\n{1}\n\n{2}: {3}\n{4}: {5}";
                    _t["Msg.DefaultsSetNoSide"] = "Standardverdier for nye skjermer ble satt fra:\n\n{0}\n\n{1}: {2}\n{3}: {4}";
                    // This is the last case. The switch then ends without a default, so any code
                    // without a block, EN included, leaves the English table as it is.
                    break;
            }
        }
    }
}
