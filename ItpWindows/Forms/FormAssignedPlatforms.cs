/*
 * A fixed-size dialog shows the given platform bindings as a checklist with OK and Cancel buttons.
 * After it closes, the caller reads the checked entries back through GetPlatformsToUnbind.
 * AppIconProvider gives the dialog a 32-pixel icon made from an empty bitmap.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ItpCore;

namespace ItpWindows.Forms
{
    /// <summary>
    /// Lists the platforms bound to the licence; the checked ones are to be unbound.
    /// </summary>
    public class FormAssignedPlatforms : Form
    {
        /// <summary>
        /// CheckOnClick makes one click toggle an entry's check mark, so the user does not have to
        /// select it first.
        /// </summary>
        private readonly CheckedListBox _platforms = new CheckedListBox { Left = 12, Top = 12, Width = 316, Height = 120, CheckOnClick = true };

        public FormAssignedPlatforms(PlatformBindings[] assignedPlatforms, bool topMost)
        {
            Text = "Platforms to unbind";
            ClientSize = new Size(340, 180);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            TopMost = topMost;
            // The items are the PlatformBindings objects themselves, so the list shows their
            // ToString text and GetPlatformsToUnbind can cast the checked items straight back.
            _platforms.Items.AddRange(assignedPlatforms);
            var ok = new Button { Left = 172, Top = 145, Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Left = 253, Top = 145, Text = "Cancel", DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { _platforms, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            Icon = AppIconProvider.GetIcon();
        }

        public PlatformBindings[] GetPlatformsToUnbind()
        {
            // Returns the checked bindings in list order, or an empty array when none are checked.
            return _platforms.CheckedItems.Cast<PlatformBindings>().ToArray();
        }
    }

    public static class AppIconProvider
    {
        /// <summary>
        /// A blank placeholder icon.
        /// </summary>
        public static Icon GetIcon()
        {
            // The icon wraps the handle from GetHicon; the bitmap is disposed as soon as that
            // handle exists.
            using (var bitmap = new Bitmap(32, 32))
                return Icon.FromHandle(bitmap.GetHicon());
        }
    }
}
