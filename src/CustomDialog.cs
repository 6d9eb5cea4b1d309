using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Adjstuf
{
    public partial class CustomDialog : Form
    {
        /// <summary>
        /// Set by the caller before the dialog is shown; it is only read on the first activation.
        /// </summary>
        internal bool UseErrorStyle;
        private MainForm mainForm;
        private List<Button> Buttons = new List<Button>();
        private List<Label> Labels = new List<Label>();
        /// <summary>
        /// Holds one picture per button, in the same order as Buttons, because PositionControls
        /// uses the same index for both lists.
        /// </summary>
        private List<PictureBox> HotKeyPics = new List<PictureBox>();

        private int BufferTop = 10;
        private int ButtonBuffer = 5;
        private int MinimumWidth = 200;
        private int MinimumHeight = 100;
        private static readonly Font ControlFont = new Font("Consolas", 8);
        /// <summary>
        /// Holds the hot key of the chosen button; ShowDialog returns it upper-cased.
        /// </summary>
        private char ChosenHotKey;
        private int focusedButton = 0;

        private bool formActivated = false;

        public CustomDialog()
        {
            InitializeComponent();
        }

        // specification is button/label list: 2|Yes|No|Are you certain?|Please respond.|
        public CustomDialog(MainForm mainForm, string specification)
        {
            InitializeComponent();

            this.mainForm = mainForm;
            Width = 490;     // just to make sure when the labels are being positioned.  The buttons control the width.
            Height = 300;   // just to make sure when the labels are being positioned.  The buttons control the height.

            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterParent;

            // Empty segments are dropped, so a trailing '|' is harmless, but "2|Yes||No|..." would
            // shift the items. The first item must parse as an integer or the constructor throws.
            // Example: "2|Yes|No|Are you certain?|Please respond.|" gives the buttons Yes and No
            // and two message lines.
            string[] itemParts = specification.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            int buttonCount = int.Parse(itemParts[0]);
            for (int idx = 1; idx < itemParts.Length; idx++)
                if (idx <= buttonCount)
                    AddNewButton(itemParts[idx], idx);
                else
                    AddNewMessageTextLine(itemParts[idx]);

            // This runs after every control is added, because the sizes come from all buttons and
            // labels together.
            PositionControls();

            Activated += CustomDialog_Activated;
        }


        private void CustomDialog_Activated(object sender, EventArgs e)
        {
            // Activated fires each time the form regains focus; this flag limits the recolouring
            // and the initial focus to the first activation.
            if (formActivated) return;
            formActivated = true;

            if (UseErrorStyle)
                BackColor = Color.Tomato;

            // Focus is set here rather than in the constructor because a control cannot take focus
            // before its form is shown.
            Buttons[focusedButton].Focus();
        }


        /// <summary>
        /// Replays keys from the main form's log without showing the dialog. It returns the chosen
        /// button's hot key, '-' as ShowDialog does when there are no buttons or no message lines,
        /// or throws when the log is absent or runs out; the caller treats any exception as the end
        /// of replay.
        /// </summary>
        public char processLogFile()
        {
            // Recording logs no key for these, since ShowDialog does not show them.
            if (Buttons.Count == 0 || Labels.Count == 0)
                return '-';

            if (mainForm.LogFile == null || mainForm.LogFileLine >= mainForm.LogFile.Count)
                throw new Exception();    // let calling routine know not to keep calling this routine.

            string tag = "";

            int key = mainForm.GetKeyFromLogFile();
            while (key != -1)
            {
                switch (key)
                {
                    // Only the focus index moves, since the dialog is not on screen during replay.
                    case 333: changeFocusedButton(1); break;
                    case 331: changeFocusedButton(-1); break;
                    case 13:
                        tag = Buttons[focusedButton].Tag.ToString();
                        return tag[0];  // mark it complete with the first letter of the button with focus.
                    default:
                        // Any other key picks the button whose hot key equals the upper-cased
                        // character; keys that match nothing are skipped.
                        string charKey = ((char)key).ToString().ToUpper();
                        foreach (Button item in Buttons)
                        {
                            tag = item.Tag.ToString();
                            if (charKey == tag)
                                return tag[0];
                        }
                        break;
                }

                // get another keystroke from the log file while we are waiting.
                key = mainForm.GetKeyFromLogFile();
            }

            // no keystrokes left in log file.
            throw new Exception();

        } // end of processLogFile().




        /// <summary>
        /// The index wraps at both ends, e.g. with 3 buttons, moving back from 0 gives 2.
        /// </summary>
        private void changeFocusedButton(int direction)
        {
            focusedButton += direction;
            if (focusedButton >= Buttons.Count)
                focusedButton = 0;
            if (focusedButton < 0)
                focusedButton = Buttons.Count - 1;
        }


        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The modifier flags in keyData are dropped before comparing with the hot keys. Only
            // the letter and digit keys, and the number pad's digits, stand for their characters.
            Keys keyCode = keyData & Keys.KeyCode;
            if (keyCode >= Keys.NumPad0 && keyCode <= Keys.NumPad9)
                keyCode = Keys.D0 + (keyCode - Keys.NumPad0);
            string charPressed = keyCode >= Keys.D0 && keyCode <= Keys.Z ? ((char)keyCode).ToString() : "";

            foreach (Button button in Buttons)
            {
                string tagText = button.Tag.ToString();

                // Enter only selects the focused button. Both the Enter path and the hot-key path
                // go through SelectButton, as the mouse does, so the hot key is logged before closing.
                if (keyData == Keys.Return)
                {
                    if (!button.Focused)
                        continue;

                    SelectButton(button);
                    return true;
                }
                if (charPressed == tagText)
                {
                    SelectButton(button);
                    return true;
                }
            }

            // Keys that match no hot key fall through to the normal handling, such as Tab moving
            // focus.
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void button_MouseClick(object sender, MouseEventArgs e)
        {
            SelectButton(sender);
        }

        private void button_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                SelectButton(sender);
        }

        public void AddNewMessageTextLine(string text)
        {
            Label messageText = new Label();
            messageText.Font = ControlFont;
            messageText.AutoSize = true;
            messageText.Text = text;
            panel1.Controls.Add(messageText);
            Labels.Add(messageText);
        }

        /// <summary>
        /// The hot key is the character after '~', or the first character when there is no '~' or
        /// it is last. Example: "E~xit" shows "Exit" with hot key "X". The text must not be empty,
        /// or Substring throws.
        /// </summary>
        public void AddNewButton(string text, int tabIndex)
        {
            Button newButton = new Button();

            newButton.Font = ControlFont;

            newButton.TabIndex = tabIndex;

            string hotKey = text.Substring(0, 1).ToUpper();
            int index = text.IndexOf('~');
            if (index >= 0 && index < text.Length - 1)
                hotKey = text.Substring(index + 1, 1).ToUpper();
            newButton.Tag = hotKey;

            newButton.Text = text.Replace("~", "");

            newButton.AutoSize = true;

            panel1.Controls.Add(newButton);
            Buttons.Add(newButton);

            // Images exist only for 0–9 and A–Z. A picture must still be added for every button to
            // keep HotKeyPics aligned with Buttons.
            try
            {
                PictureBox hotKeyPic = new PictureBox();
                hotKeyPic.SizeMode = PictureBoxSizeMode.AutoSize;
                hotKeyPic.Image = imageList1.Images[hotKey + ".png"];
                panel1.Controls.Add(hotKeyPic);
                // Keeps the hot-key picture drawn above the button it overlaps.
                hotKeyPic.BringToFront();
                HotKeyPics.Add(hotKeyPic);
            }
            catch
            {
                // ignore.
            }

            newButton.KeyDown += button_KeyDown;
            newButton.MouseClick += button_MouseClick;
        }

        private void SelectButton(object button)
        {
            Button b = button as Button;
            mainForm.AddLogEntry(b.Tag.ToString());
            ChosenHotKey = b.Tag.ToString()[0];
            Close();
        }

        /// <summary>
        /// Example: two 75-pixel buttons give 75+75+5 = 155; with a
        /// widest label of 120 that becomes 155+10 = 165, raised to the 200 minimum, so Width =
        /// 204. The extra pixels let the blue backdrop show around the inset panel as a frame.
        /// </summary>
        private void PositionControls()
        {
            int totalButtonWidth = Buttons.Sum(a => a.Width);
            totalButtonWidth += (Buttons.Count - 1) * ButtonBuffer;

            int width = 0;
            foreach (Label label in Labels)
                if (label.Width > width)
                    width = label.Width;

            width = width > totalButtonWidth ? width : totalButtonWidth;
            width += ButtonBuffer * 2;
            width = width < MinimumWidth ? MinimumWidth : width;
            Width = width + 4;

            // Example: two 13-pixel labels and a 23-pixel button give 26+10+23+20 = 79, raised to
            // the 100 minimum, so Height = 102.
            int height = Labels.Sum(a => a.Height);
            height += BufferTop;
            int buttonHeights = Buttons.Count > 0 ? Buttons[0].Height : 0;
            height += buttonHeights;
            height += BufferTop * 2;
            height = height < MinimumHeight ? MinimumHeight : height;
            Height = height + 2;

            // do the labels first, since they take the available space.
            if (Labels.Count > 0)
            {
                int top = BufferTop;
                // Fewer lines start lower so that a short message sits nearer the middle: one line
                // starts at 30, two at 20, and more at 10.
                if (Labels.Count == 1)
                    top = BufferTop * 3;
                else if (Labels.Count == 2)
                    top = BufferTop * 2;

                foreach (Label label in Labels)
                {
                    int left = width / 2 - label.Width / 2;
                    label.Location = new Point(left, top);
                    top += label.Height;
                }
            }

            // now the buttons
            if (Buttons.Count > 0)
            {
                int left = width / 2 - (totalButtonWidth) / 2;
                // Buttons sit along the bottom, 5 pixels above the computed height.
                int top = height - BufferTop / 2 - Buttons[0].Size.Height;
                for (int b = 0; b < Buttons.Count; b++)
                {
                    Buttons[b].Location = new Point(left, top);
                    // This offset places the picture over the button's top-left corner.
                    HotKeyPics[b].Location = new Point(left - 2, top - 3);
                    left += Buttons[b].Size.Width + ButtonBuffer;
                }
            }
        }

        /// <summary>
        /// Hides Form.ShowDialog. It returns '-' without showing anything when there are no buttons
        /// or no message lines.
        /// </summary>
        public new char ShowDialog()
        {
            if (Buttons.Count == 0) // no buttons, so not button meant.
                return '-';

            if (Labels.Count == 0)  // no message, so no button meant.
                return '-';

            // display this dialog centered then start processing buttons.
            ShowDialog(mainForm);
            return char.ToUpper(ChosenHotKey);
        }
    }
}
