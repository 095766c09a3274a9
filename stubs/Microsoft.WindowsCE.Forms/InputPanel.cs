/*
 * Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the soft input panel of Windows CE. These
 * machines have no such panel: it only holds whether the program asked for it to be shown.
 */
using System.ComponentModel;

namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel : Component
    {
        public InputPanel(IContainer container)
        {
            container.Add(this);
        }

        public bool Enabled { get; set; }
    }
}
