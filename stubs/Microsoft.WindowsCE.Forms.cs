// Stand-in for the handheld's Microsoft.WindowsCE.Forms, which exists only on Windows Mobile.
// Only the members this program calls are here.
using System.ComponentModel;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
    /// <summary>
    /// The handheld's on-screen keyboard. There is none here: it only keeps whether it is shown.
    /// </summary>
    public class InputPanel : Component
    {
        public bool Enabled { get; set; }
    }

    public class MessageWindow
    {
        /// <summary>
        /// Delivers the message to the text box whose handle it carries: WM_COPY copies its
        /// selection to the clipboard, WM_PASTE pastes the clipboard into it.
        /// </summary>
        public static void SendMessage(ref Message m)
        {
            TextBoxBase box = Control.FromHandle(m.HWnd) as TextBoxBase;
            if (box == null)
                return;
            if (m.Msg == 0x301)
                box.Copy();
            else if (m.Msg == 0x302)
                box.Paste();
        }
    }
}
