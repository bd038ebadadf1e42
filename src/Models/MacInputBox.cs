/*
 * Asks the user for a MAC address in a small WinForms dialog, and checks a MAC string against the
 * MacMin and MacMax application settings. Both checks compare the addresses as unsigned numbers
 * parsed from hexadecimal. They may rewrite the caller's string through the ref parameter, and
 * they return an empty string when there is nothing to report or a message otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
namespace VeldaLix.Models
{
    static class MacInputBox
    {
        public static string MacCheck(ref string value)
        {
            var settingmacmin = VeldaLix.Properties.Settings.Default.MacMin;
            var settingmacmax = VeldaLix.Properties.Settings.Default.MacMax;
            var currentmac = value;


            settingmacmin = settingmacmin.Replace("-", "");
            settingmacmax = settingmacmax.Replace("-", "");
            currentmac = currentmac.Replace("-", "");

            // Dashes are removed and the rest is parsed as hexadecimal, so 00-11-22-33-44-55
            // becomes 0x001122334455. Non-hex text throws FormatException and more than 16 hex
            // digits throw OverflowException; neither is caught here.
            ulong min = Convert.ToUInt64(settingmacmin, 16);
            ulong max = Convert.ToUInt64(settingmacmax, 16);
            ulong current = Convert.ToUInt64(currentmac, 16);

            // A value below the range is raised to the MacMin setting exactly as written, dashes
            // included. This is not reported: the method still returns an empty string.
            if (current < min)
            {
                Log.GetInstance().Out(String.Format("Mac[{0}]<Min[{1}] 最低値MACに変更", currentmac, settingmacmin), Log.Level.Debug);
                value = VeldaLix.Properties.Settings.Default.MacMin;
            }
            // A value above the range is replaced by the MacMax setting and the message is
            // returned. An empty return therefore means the value was in range or was raised to
            // MacMin.
            if (max < current)
            {
                string errStr = string.Format("I have already written the maximum MAC Adress [{0}]", VeldaLix.Properties.Settings.Default.MacMax);
                Log.GetInstance().Out(errStr, Log.Level.Debug);
                value = VeldaLix.Properties.Settings.Default.MacMax;
                return errStr;
            }
            return  String.Empty;
        }

        public static string ErrCheck(ref string value)
        {
            var settingmacmin = VeldaLix.Properties.Settings.Default.MacMin;
            var settingmacmax = VeldaLix.Properties.Settings.Default.MacMax;
            var currentmac = value;


            settingmacmin = settingmacmin.Replace("-", "");
            settingmacmax = settingmacmax.Replace("-", "");
            currentmac = currentmac.Replace("-", "");

            ulong min = Convert.ToUInt64(settingmacmin, 16);
            ulong max = Convert.ToUInt64(settingmacmax, 16);
            ulong current = Convert.ToUInt64(currentmac, 16);

            // Unlike MacCheck, leaving the range on either side is reported. The message is
            // returned and value is replaced by the MacMax setting in both cases.
            if ((max < current) || (current < min))
            {
                string errStr = string.Format("[{0}] cannot write outside the range ", value);
                Log.GetInstance().Out(errStr, Log.Level.Debug);
                value = VeldaLix.Properties.Settings.Default.MacMax;
                return errStr;
            }
            return String.Empty;
        }

        public static DialogResult MacBox(ref string value)
        {
            // Builds a fixed tool-window dialog that shows the allowed range. value fills the text
            // box at the start and receives the edited text after the dialog closes.
            Form form = new Form();
            Label label = new Label();
            TextBox textBox = new TextBox();
            Button buttonOk = new Button();

            var settingmacmin = VeldaLix.Properties.Settings.Default.MacMin;
            var settingmacmax = VeldaLix.Properties.Settings.Default.MacMax;
            form.Text = "Write MAC Address";
            label.Text = String.Format("Min[{0}] Max[{1}]", settingmacmin, settingmacmax);
            textBox.Text = value;
            buttonOk.Text = "OK";
            buttonOk.DialogResult = DialogResult.OK;

            label.SetBounds(9, 20, 372, 13);
            textBox.SetBounds(12, 36, 372, 20);
            buttonOk.SetBounds(309, 72, 75, 23);

            label.AutoSize = true;
            textBox.Anchor |= AnchorStyles.Right;
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            form.ClientSize = new Size(396, 107);
            form.Controls.AddRange(new Control[] { label, textBox, buttonOk });
            // The width follows the auto-sized label: label.Right plus 10 pixels, but never below
            // 300. For example, a label ending at 250 gives 300, and one ending at 420 gives 430.
            form.ClientSize = new Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            // Enter presses OK, and with ControlBox off the title bar has no close button.
            form.AcceptButton = buttonOk;
            form.TopMost = true;
            form.ControlBox = false;
            // ShowDialog blocks until the dialog closes. Only then is the text read back and the
            // form disposed.
            form.ShowDialog();

            value = textBox.Text;
            form.Dispose();
            return DialogResult.OK;
        }
    }
}
