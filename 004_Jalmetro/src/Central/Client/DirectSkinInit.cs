/*
 * Declares a Windows Forms window whose empty constructor adds nothing to the base Form.
 */
using Jalmetro.Common.RenderPanels.Utils;
using System.Windows.Forms;
using Jalmetro.Common.RenderPanels.Skinning;

namespace Jalmetro.Central.Client
{
    public class DirectSkinInit : Form
    {
        public DirectSkinInit()
        {

        }
    }

}
