/*
 * Builds the control through InitializeComponent and adds no other behavior.
 */
using System.Windows.Controls;

namespace ZaltaVex
{
	public partial class Whatsnew : UserControl
	{
		public Whatsnew()
		{
			this.InitializeComponent();
		}
	}
}
