/*
 * Opens a compiled HTML help file at a keyword chosen from the requested topic. Show asks
 * GetHelpTopicName for a translated keyword, which is taken from TeTopics or PfTopics depending on
 * App.FromSyviRen.work and App.Mode. It then finds a language-specific copy of the help file under
 * LanguageResources, falling back to other folders. It copies that file next to the executing
 * assembly and opens the copy there.
 */
using System;
using System.IO;
using System.Reflection;
using StickEditor.Classes;

namespace StickEditor
{
    public static class HelpHelper
    {
        /// <summary>
        /// Not every value has its own keyword: Images is mapped in neither table, and TeTopics
        /// maps only a subset, so unmapped values open the main menu keyword.
        /// </summary>
        public enum HelpTopics
        {
            None,
            Pro,
            Lite,

            Receipt,

            Ean13,

            I2O5,

            DataMatrix,
            GS1DataBarExpandedStacked,
            GS1DataMatrix,
            Itf14,
            Code39,
            Code128,
            Ean128,

            GfxEditor,
            ImageImport,
            Images,
            ProLib,
            ProSet,
            StickEdit,
            Pictograms
        }

        /// <summary>
        /// The file that is displayed is always the copy in the assembly directory, not the one
        /// under LanguageResources.
        /// </summary>
        public static void Show(HelpTopics topic)
        {
            String t = GetHelpTopicName(topic);
            // Any Mode other than "1", including unexpected values, selects the pf file.
            String helpFileName = (App.Mode == "1") ? @"help_te.chm" : @"help_pf.chm";
            // FromSyviRen.work forces the "te" help file regardless of Mode, matching
            // GetHelpTopicName, which also picks the "te" topics in that case.
            if (App.FromSyviRen.work)
            {
                helpFileName = @"help_te.chm";
            }
            String sourceHelpFile = System.IO.Path.GetDirectoryName(
              System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\LanguageResources\" +
              FontsSet.Language + @"\" + helpFileName;
            if (!File.Exists(sourceHelpFile))
            {
                // Retries with the first character of the language removed, so "049" would be
                // looked up as "49". The check only applies when the code starts with "0".
                if (FontsSet.Language.StartsWith("0"))
                {
                    sourceHelpFile = System.IO.Path.GetDirectoryName(
                      System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\LanguageResources\" +
                      FontsSet.Language.Substring(1, FontsSet.Language.Length - 1) + @"\" + helpFileName;
                }
                // The last fallback is the fixed "419" folder, and its existence is not checked
                // before the copy.
                if (!File.Exists(sourceHelpFile))
                {
                    sourceHelpFile = System.IO.Path.GetDirectoryName(
                      System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\LanguageResources\" + "419" + @"\" + helpFileName;
                }
            }


            // helpFileName is reused from here on as the destination path in the assembly
            // directory.
            helpFileName = System.IO.Path.GetDirectoryName(
              System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\" + helpFileName;

            // An existing destination is overwritten byte for byte, because File.Copy without an
            // overwrite flag throws when the target exists. Any failure here is ignored, and
            // whatever copy is already in place, if any, is opened.
            try
            {
                if (File.Exists(helpFileName))
                {
                    File.WriteAllBytes(helpFileName, File.ReadAllBytes(sourceHelpFile));
                }
                else
                {
                    File.Copy(sourceHelpFile, helpFileName);
                }
            }
            catch (Exception)
            {
                
            }

            
            // KeywordIndex opens the file's index at keyword t. When t is empty, no keyword is
            // given.
            System.Windows.Forms.Help.ShowHelp(
              null,
              helpFileName,
              System.Windows.Forms.HelpNavigator.KeywordIndex,
              t
            );
        }

        /// <summary>
        /// FromSyviRen.work takes precedence over Mode. A Mode other than "0" or "1" yields an
        /// empty keyword, even though Show still opens the pf file.
        /// </summary>
        private static String GetHelpTopicName(HelpTopics topic)
        {
            if (App.FromSyviRen.work)
            {
                return TeTopics(topic);
            }
            switch (App.Mode)
            {
                case "0":
                    return PfTopics(topic);
                case "1":
                    return TeTopics(topic);
            }
            return string.Empty;
        }

        /// <summary>
        /// Keywords for the te help file. Among the barcode topics, only Ean13 has an entry, and it
        /// uses a "Te" key.
        /// </summary>
        private static string TeTopics(HelpTopics topic)
        {
            switch (topic)
            {
                case HelpTopics.None:
                    return Translate.Value("TopicsMainMenu");
                case HelpTopics.Lite:
                    return Translate.Value("TopicsLite");
                case HelpTopics.Pro:
                    return Translate.Value("TopicsPro");
                case HelpTopics.ProLib:
                    return Translate.Value("TopicsProLib");
                case HelpTopics.ProSet:
                    return Translate.Value("TopicsProSet");
                case HelpTopics.StickEdit:
                    return Translate.Value("TopicsStickEdit");
                case HelpTopics.Ean13:
                    return Translate.Value("TeTopicsEan13");
                case HelpTopics.Pictograms:
                    return Translate.Value("TopicsPictograms");
                case HelpTopics.GfxEditor:
                    return Translate.Value("TopicsGfxEditor");
                case HelpTopics.ImageImport:
                    return Translate.Value("TopicsImageImport");
                // Receipt, Images and all barcode topics except Ean13 land here.
                default:
                    return Translate.Value("TopicsMainMenu");
            }
        }
        /// <summary>
        /// Keywords for the pf help file. Unlike TeTopics, it also maps every barcode topic and
        /// Receipt, with barcode and receipt keys prefixed "Pf". Only Images falls through to the
        /// default.
        /// </summary>
        private static string PfTopics(HelpTopics topic)
        {
            switch (topic)
            {
                case HelpTopics.None:
                    return Translate.Value("TopicsMainMenu");
                case HelpTopics.Lite:
                    return Translate.Value("TopicsLite");
                case HelpTopics.Pro:
                    return Translate.Value("TopicsPro");
                case HelpTopics.ProLib:
                    return Translate.Value("TopicsProLib");
                case HelpTopics.ProSet:
                    return Translate.Value("TopicsProSet");
                case HelpTopics.StickEdit:
                    return Translate.Value("TopicsStickEdit");
                case HelpTopics.Ean13:
                    return Translate.Value("PfTopicsEan13");
                case HelpTopics.I2O5:
                    return Translate.Value("PfTopicsI2O5");
                case HelpTopics.Itf14:
                    return Translate.Value("PfTopicsItf14");
                case HelpTopics.Code39:
                    return Translate.Value("PfTopicsCode39");
                case HelpTopics.Code128:
                    return Translate.Value("PfTopicsCode128");
                case HelpTopics.Ean128:
                    return Translate.Value("PfTopicsEan128");
                case HelpTopics.GS1DataMatrix:
                    return Translate.Value("PfTopicsGS1DataMatrix");
                case HelpTopics.GS1DataBarExpandedStacked:
                    return Translate.Value("PfTopicsGS1DataBarExpandedStacked");
                case HelpTopics.DataMatrix:
                    return Translate.Value("PfTopicsDataMatrix");
                case HelpTopics.Pictograms:
                    return Translate.Value("TopicsPictograms");
                case HelpTopics.GfxEditor:
                    return Translate.Value("TopicsGfxEditor");
                case HelpTopics.ImageImport:
                    return Translate.Value("TopicsImageImport");
                case HelpTopics.Receipt:
                    return Translate.Value("PfTopicsReceipt");
                default:
                    return Translate.Value("TopicsMainMenu");
            }
        }
    }
}
