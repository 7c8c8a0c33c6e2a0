/*
 * Builds the control through InitializeComponent and adds no other behavior.
 */
using System.Windows.Controls;

namespace ZaltaVex
{
	public partial class WhatsNewButton : UserControl
	{
		public WhatsNewButton()
		{
			this.InitializeComponent();
		}
	}
}
