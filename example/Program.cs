/*
 * Sets the license library's server URL, product code and interface texts, then either asks to
 * deactivate this machine or validates the stored license, opening the activation form only when
 * validation fails.
 */
using System;
using System.Windows.Forms;

namespace CopyProtectSoftware
{
    // A host program: it sets the library's settings and texts, then validates, activates or deactivates.
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // Requires at least one argument, the license URL; with none this line throws.
            CpsSettings.LicenseUrl = args[0];
            CpsSettings.SoftwareCode = "EXAMPLE";
            // The texts must be set before ActivateForm is built, because its constructor and
            // field initializers read them.
            CpsSettings.ActivateContentText = "Activate your copy of Example.";
            CpsSettings.ActivateFullNameText = "Full name";
            CpsSettings.ActivateEmailText = "Email";
            CpsSettings.ActivateCodeText = "Transaction code";
            CpsSettings.ActivateMessageText = "Enter your details and request activation.";
            CpsSettings.ActivateButtonRequestActivationText = "Request activation";
            CpsSettings.ActivateButtonCloseText = "Close";
            CpsSettings.ValidatingLicenseKeyText = "Validating license key...";
            CpsSettings.DeactivateContentText = "Deactivate this machine?";
            var service = new CpsService();
            // This is an exact, case-sensitive match; any other second argument falls through to
            // validation.
            if (args.Length > 1 && args[1] == "deactivate")
            {
                DeactivateConfirmation.Show(service);
                return;
            }
            var result = service.Validate();
            Console.WriteLine(result.Description);
            if (!result.Result)
            {
                Application.Run(new ActivateForm(service));
            }
        }
    }
}
