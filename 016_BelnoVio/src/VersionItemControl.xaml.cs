/*
 * Code-behind for one row in a version list. Clicking the hyperlink or the notepad, alert or
 * expired image raises OnItemClick with a value naming the clicked part and the control's own Tag,
 * so a single subscriber can tell rows apart by Tag. Each handler checks for a subscriber first,
 * and a click with none does nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BelnoVio.Interactions;

namespace BelnoVio
{
    public partial class VersionItemControl : UserControl
    {
        #region Enums
        /// <summary>
        /// Names which part of the row raised OnItemClick; each member is sent by exactly one of
        /// the four click handlers below.
        /// </summary>
        public enum ItemClickedType
        {
            link,
            notepad,
            alert,
            expired
        }
        #endregion

        #region Member Variables

        public event ItemClicked OnItemClick;

        /// <summary>
        /// tag is the control's Tag passed through unconverted, whatever type the row's creator
        /// stored there.
        /// </summary>
        public delegate void ItemClicked(ItemClickedType typeClicked, Object tag);
        #endregion

        #region Constructor
        public VersionItemControl()
        {
            InitializeComponent();
        }
        #endregion
        #region Methods

        #region Events
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // call event
            if (OnItemClick != null)
            {
                OnItemClick(ItemClickedType.link, this.Tag);
            }
        }

        private void notepadImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // call event
            if (OnItemClick != null)
            {
                OnItemClick(ItemClickedType.notepad, this.Tag);
            }
        }

        private void alertImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // call event
            if (OnItemClick != null)
            {
                OnItemClick(ItemClickedType.alert, this.Tag);
            }
        }

        private void expiredImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // call event
            if (OnItemClick != null)
            {
                OnItemClick(ItemClickedType.expired, this.Tag);
            }
        }
        #endregion

        #endregion
    }
}
