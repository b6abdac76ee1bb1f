using System.Windows.Forms;

namespace DalvaRa
{
    public static class CustomtMessageBox
    {
        /// <summary>
        /// Shows a message box with the hand icon that stays above other windows by giving it a
        /// hidden topmost owner form.
        /// </summary>
        public static DialogResult Show(string message, string title, MessageBoxButtons buttons)
        {
            // Create a host form that is a TopMost form and 
            // set it to the size of the Message box.
            // Set the start position so that it appears in the same 
            // location as it would appear if we did not 
            // set the owner
            Form owner = new Form();
            owner.Size = new System.Drawing.Size(1, 1);
            owner.StartPosition = FormStartPosition.Manual;
            System.Drawing.Rectangle bounds = SystemInformation.VirtualScreen;
            // Places the 1x1 owner past the virtual screen's far corner so it is off screen; X is
            // computed from Bottom and Y from Right.
            owner.Location = new System.Drawing.Point((bounds.Bottom + 10), (bounds.Right + 10));
            owner.Show();
            owner.Focus();
            owner.BringToFront();
            owner.TopMost = true;

            // Show the MessageBox.
            // Pass the form as the owner.
            DialogResult dr = MessageBox.Show(owner, message, title, buttons, MessageBoxIcon.Hand);
            // The owner exists only for this one call and is disposed before returning, so it
            // never stays on screen.
            owner.Dispose();

            return dr; // Return the result of the query
        }
    }
}
