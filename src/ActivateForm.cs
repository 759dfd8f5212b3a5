/*
 * A window that gathers a full name, email and transaction code, passes them to the service's
 * Activate on request and shows the returned description. Its captions are read from CpsSettings
 * once, while it is being built.
 */
using System.Windows.Forms;

namespace CopyProtectSoftware
{
    public class ActivateForm : Form
    {
        readonly ICpsService _service;
        readonly TextBox _fullName = new TextBox { Width = 300 };
        readonly TextBox _email = new TextBox { Width = 300 };
        readonly TextBox _code = new TextBox { Width = 300 };
        readonly Label _message = new Label { Text = CpsSettings.ActivateMessageText, AutoSize = true };

        public ActivateForm(ICpsService service)
        {
            _service = service;
            var requestActivation = new Button { Text = CpsSettings.ActivateButtonRequestActivationText, AutoSize = true };
            var close = new Button { Text = CpsSettings.ActivateButtonCloseText, AutoSize = true };
            requestActivation.Click += (sender, e) => RequestActivation();
            close.Click += (sender, e) => Close();
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(10) };
            panel.Controls.AddRange(new Control[]
            {
                new Label { Text = CpsSettings.ActivateContentText, AutoSize = true },
                new Label { Text = CpsSettings.ActivateFullNameText, AutoSize = true },
                _fullName,
                new Label { Text = CpsSettings.ActivateEmailText, AutoSize = true },
                _email,
                new Label { Text = CpsSettings.ActivateCodeText, AutoSize = true },
                _code,
                _message,
                requestActivation,
                close
            });
            Controls.Add(panel);
            ClientSize = new System.Drawing.Size(340, 270);
        }

        private void RequestActivation()
        {
            _message.Text = CpsSettings.ValidatingLicenseKeyText;
            // Repaints the label now, so the progress text is visible while Activate blocks the UI
            // thread.
            _message.Refresh();
            // The arguments go in the interface's order (email, code, then name), not in the order
            // the boxes appear on screen.
            var result = _service.Activate(_email.Text, _code.Text, _fullName.Text);
            _message.Text = result.Description;
            // On failure the form stays open showing the description, so the user can edit and
            // retry; success closes it with OK.
            if (result.Result)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }
    }
}
