/*
 * A TreeNode subclass that declares no members of its own; each constructor hands its arguments
 * unchanged to the matching TreeNode constructor, so the class differs from a plain node only in
 * its runtime type.
 */
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace MigrateOnTime.MVC.Helpers
{
    public class HiddenCheckBoxTreeNode : TreeNode
    {
        #region Constructors

        public HiddenCheckBoxTreeNode() : base() { }
        public HiddenCheckBoxTreeNode(string text) : base(text) { }
        public HiddenCheckBoxTreeNode(string text, TreeNode[] children) : base(text, children) { }
        public HiddenCheckBoxTreeNode(string text, int imageIndex, int selectedImageIndex) : base(text, imageIndex, selectedImageIndex) { }
        public HiddenCheckBoxTreeNode(string text, int imageIndex, int selectedImageIndex, TreeNode[] children) : base(text, imageIndex, selectedImageIndex, children) { }
        /// <summary>
        /// Serialization constructor, used when a node is rebuilt from SerializationInfo and
        /// StreamingContext.
        /// </summary>
        protected HiddenCheckBoxTreeNode(SerializationInfo serializationInfo, StreamingContext context) : base(serializationInfo, context) { }

        #endregion Constructors
    }
}
