using System;
using System.Windows.Forms;

namespace LizardControls
{
    /// <summary>
    /// The arguments of lizardComboBox.Selected_IndexChanged: the mouse button and press that made
    /// the selection, and the record id, group and index of the selected item.
    /// </summary>
    public class lizardArgs : EventArgs
    {
        public MouseButtons Button;
        public bool MouseDown;
        public int RecordID = -1;
        public string Group;
        public int Index = -1;
    }

    /// <summary>
    /// The arguments of lizardButton.ButtonClick: the button's parent, its action and the record id
    /// the action worked on.
    /// </summary>
    public class lizardButtonArgs : EventArgs
    {
        public object Parent;
        public int Action;
        public int RecordId = -1;

        public lizardButtonArgs(object parent, int action)
        {
            Parent = parent;
            Action = action;
        }
    }
}
