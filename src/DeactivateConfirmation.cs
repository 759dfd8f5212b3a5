/*
 * Asks a yes/no question with no caption and, only on Yes, deactivates through the service and
 * shows its result description.
 */
using System.Windows.Forms;

namespace CopyProtectSoftware
{
    public static class DeactivateConfirmation
    {
        public static void Show(ICpsService service)
        {
            if (MessageBox.Show(CpsSettings.DeactivateContentText, string.Empty, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                MessageBox.Show(service.Deactivate().Description);
            }
        }
    }
}
