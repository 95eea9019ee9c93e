using System;
using System.Collections.Generic;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    /// <summary>
    /// The linked part nodes
    /// </summary>
    public class Node
    {
        private bool _updateRequired;
        private String _name;
        /// <summary>
        /// Stays null until the first child is added; check HasChildLinkedParts before using
        /// Children.
        /// </summary>
        private List<Node> children;

        /// <summary>
        /// Linked part node content
        /// </summary>
        /// <param name="name">Linked part name</param>
        /// <param name="isUpdateRequired">Flag to note that the new update is required or not</param>
        public Node(String name, bool isUpdateRequired)
        {
            _updateRequired = isUpdateRequired;
            _name = name;
        }

        /// <summary>
        /// Method to get wether the linked part node has any child linked parts
        /// </summary>
        /// <returns>bool</returns>
        public bool HasChildLinkedParts
        {
            get
            {
                if (children == null || children.Count == 0)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Get the collection of child node for to get the child linked parts
        /// </summary>
        public List<Node> Children
        {
            // Can be null when the node has no children.
            get { return children; }
        }

        /// <summary>
        /// Get the linked part update flag  
        /// </summary>
        public bool IsUpdateRequired
        {
            get { return _updateRequired; }
        }

        /// <summary>
        /// Get the linked part name
        /// </summary>
        public String Name
        {
            get { return _name; }
        }

        /// <summary>
        /// To add child node
        /// </summary>
        /// <param name="child">new child node</param>
        public void AddChildNode(Node child)
        {
            // The list is created on the first add, so nodes without children do not allocate a
            // list.
            if (Children == null)
            {
                children = new List<Node>();
            }
            Children.Add(child);
        }
    }
}
