// Stands in for the add-on host's SDK: the host's password box, masked until it is revealed.
namespace Daldevel.RemoteDesktopManager.AddOn.Controls
{
    using System.Windows.Forms;

    public class PasswordTextBox : TextBox
    {
        public bool IsRevealed
        {
            get { return !this.UseSystemPasswordChar && this.PasswordChar == '\0'; }
        }

        public string Password
        {
            get { return this.Text; }
            set { this.Text = value; }
        }

        public void Toggle()
        {
            bool reveal = !this.IsRevealed;
            this.UseSystemPasswordChar = !reveal;
            this.PasswordChar = reveal ? '\0' : '*';
        }
    }
}
