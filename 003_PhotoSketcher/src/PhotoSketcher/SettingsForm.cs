/*
 * Holds three small windows. SettingsForm has one Options button that sets Result and closes it,
 * so the caller branches on Result after it closes. OptionsForm's check box writes ShowHints to
 * the application settings and saves them on every change. ColorChooser sets only its title and
 * position.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PhotoSketcher
{
    /// <summary>
    /// The settings window: Options, New file or Debug, in Result.
    /// </summary>
    public class SettingsForm : LayeredWithRegions
    {
        public enum ResultEnum { Options, NewFile, Debug }

        /// <summary>
        /// Closing the window any way other than the Options button leaves NewFile as the result.
        /// </summary>
        public ResultEnum Result = ResultEnum.NewFile;

        public SettingsForm()
        {
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(200, 40);
            Button options = new Button { Text = "Options", Location = new Point(10, 8) };
            options.Click += delegate { Result = ResultEnum.Options; Close(); };
            Controls.Add(options);
        }
    }

    /// <summary>
    /// The options window: whether hints are shown.
    /// </summary>
    public class OptionsForm : LayeredWithRegions
    {
        public OptionsForm()
        {
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(200, 40);
            // The box starts at the saved value. Each change is saved at once; there is no OK or
            // Cancel step to undo it.
            CheckBox showHints = new CheckBox { Text = "Show hints", Location = new Point(10, 8), Checked = Properties.Settings.Default.ShowHints };
            showHints.CheckedChanged += delegate
            {
                Properties.Settings.Default.ShowHints = showHints.Checked;
                Properties.Settings.Default.Save();
            };
            Controls.Add(showHints);
        }
    }

    /// <summary>
    /// The colour chooser window.
    /// </summary>
    public class ColorChooser : Form
    {
        public ColorChooser()
        {
            Text = Strings.Translate("ProductName");
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
