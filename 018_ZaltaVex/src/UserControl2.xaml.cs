/*
 * Builds the control through InitializeComponent and adds no other behavior.
 */
using System.Windows.Controls;

namespace ZaltaVex
{
	public partial class UserControl2 : UserControl
	{
		public UserControl2()
		{
			this.InitializeComponent();
		}
	}
}
