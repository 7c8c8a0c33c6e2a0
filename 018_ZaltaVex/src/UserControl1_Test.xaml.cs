/*
 * Builds the control through InitializeComponent and adds no other behavior.
 */
using System.Windows.Controls;

namespace ZaltaVex
{
	public partial class UserControl1_Test : UserControl
	{
		public UserControl1_Test()
		{
			this.InitializeComponent();
		}
	}
}
