/*
 * Builds the help window's text and caption from default English lines kept in a LanguageClass
 * table. The constructor first fills the table in LanguageInitTab and only then calls HelpSet,
 * which copies the title and the joined help text into the window. LanguageSet and
 * LanguageDefaultFileSet pass this form to the table, so the .lng section is taken from the form's
 * Name. The text box is filled only by HelpSet, so it has to run again after the table changes
 * before a new language is shown.
 */
using CalriVia.IniFileName;

namespace Labor_programmer
{
    /// <summary>
    /// The help window of the Information menu, an InfoForm whose text is kept in Language as the
    /// lines "help", "help$1", "help$2" ..., so a .lng file translates it in the section HELPFORM.
    /// </summary>
    public class HelpForm : InfoForm
    {
        /// <summary>
        /// Table of texts by key; LanguageInitTab fills it with defaults, and LanguageSet can
        /// replace them from a .lng file.
        /// </summary>
        public LanguageClass Language;

        public HelpForm()
            : base("", "")
        {
            // The .lng section is taken from this name in upper case (a form named Test is written
            // as [TEST]), so renaming it moves the translated texts to another section.
            this.Name = "HelpForm";
            this.ClientSize = new System.Drawing.Size(640, 400);

            // The table must exist and be filled before HelpSet reads it, which fixes the order of
            // these three lines.
            Language = new LanguageClass();
            LanguageInitTab();
            HelpSet();
        }

        private void
            LanguageInitTab()
        {
            Language.Append("title", "Information");

            Language.Append("help", "Labor programmer configures the devices over a serial line (RS-485, Modbus RTU).");
            // An empty value gives a blank line, because the table joins "help" and every "help$N"
            // line with CRLF when "help" is read.
            Language.Append("help$1", "");
            Language.Append("help$2", "1. Select the serial port in the list at the top of the main window.");
            Language.Append("help$3", "   Refresh serial ports reads the list of the ports present again.");
            Language.Append("help$4", "2. Select the baud rate and type the address of the device (1..255).");
            Language.Append("help$5", "   An address that is not valid is replaced by 127.");
            Language.Append("help$6", "3. Press Start. The port is opened and the device is asked for its name and version,");
            Language.Append("help$7", "   which the main window shows. Then the windows of the device are opened, as the file");
            Language.Append("help$8", "   <name of the device>.dev beside the program describes them. When there is no such file,");
            Language.Append("help$9", "   you may open the window of DEFAULT.dev instead, with the first registers of the device.");
            Language.Append("help$10", "   With Default windows position checked, the windows do not open where they were closed.");
            Language.Append("help$11", "4. In a window of the device, type a value and press Enter, choose a value in a list, or");
            Language.Append("help$12", "   click a box: the value is written to the device and read back. A value outside its");
            Language.Append("help$13", "   range is refused. Some values are only read, and some are read again all the time.");
            Language.Append("help$14", "5. Refresh slave windows reads the device again on the open port. Stop closes the port.");
            Language.Append("help$15", "");
            Language.Append("help$16", "Menus:");
            Language.Append("help$17", "Ports - the serial ports installed now, or all serial ports ever installed.");
            Language.Append("help$18", "Languages - the texts of the program in another language (the .lng files beside the");
            Language.Append("help$19", "   program); Service writes all default texts to a .lng file, to be translated, or");
            Language.Append("help$20", "   restores the English texts.");
            Language.Append("help$21", "Information - this window.");
            Language.Append("help$22", "Close - saves the settings and ends the program.");
        }

        /// <summary>
        /// Returns the count of entries the table holds after reading fileName (4 after a file with
        /// three translated keys plus one key appended later).
        /// </summary>
        public int LanguageSet(string fileName)
        {
            return Language.LanguageSet(this, fileName);
        }

        /// <summary>
        /// Writes every default text to fileName under this form's section and returns the count
        /// written, so the file can be translated.
        /// </summary>
        public int LanguageDefaultFileSet(string fileName)
        {
            return Language.LanguageDefaultFileSet(this, fileName);
        }

        /// <summary>
        /// Shows the help text in the current language.
        /// </summary>
        public void HelpSet()
        {
            // Reading "help" returns all the lines from "help" through "help$22" joined by CRLF,
            // not only the first one.
            this.Text = Language["title"];
            textBox1.Text = Language["help"];
            // Puts the caret at the start with nothing selected.
            textBox1.Select(0, 0);
        }
    }
}
