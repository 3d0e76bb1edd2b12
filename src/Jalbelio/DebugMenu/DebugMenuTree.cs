/*
 * Stores debug functions as a tree of named nodes built from slash-separated paths, and tracks
 * which node's children are currently shown. DebugMenuTree splits paths and delegates to the root
 * node. The node's recursive AddChildNode and RemoveChildNode walk one path segment per level,
 * creating folder nodes with no action on the way down and pruning emptied folders on the way
 * back. Names are unique among siblings, and siblings stay sorted by name.
 * DebugMenuTreeNodeWithParameter overrides the virtual queries, so callers handle either kind of
 * node through HasAction, HasParameter and InvokeAtion.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

namespace Jalbelio.DebugMenu
{
    public class DebugMenuTree
    {
        private DebugMenuTreeNode root;
        /// <summary>
        /// This is the level whose children are listed; it starts at root and is reset to root by
        /// Remove and Clear.
        /// </summary>
        private DebugMenuTreeNode currentNode;

        private const string pathSeparator = "/";

        public DebugMenuTree()
        {
            root = new DebugMenuTreeNode("root", null);
            currentNode = root;
        }

        public void Add(string path, UnityAction action)
        {
            // Empty segments are dropped, so "/Cheats//Gold" becomes ["Cheats", "Gold"], and a
            // path made only of slashes adds nothing.
            string[] menuItems = path.Split(new string[] { pathSeparator }, System.StringSplitOptions.RemoveEmptyEntries);
            root.AddChildNode(menuItems, action);
        }

        public void Add(string path, UnityAction<string> action, string defaultValue)
        {
            string[] menuItems = path.Split(new string[] { pathSeparator }, System.StringSplitOptions.RemoveEmptyEntries);
            root.AddChildNode(menuItems, action, defaultValue);
        }

        public void Remove(string path)
        {
            string[] menuItems = path.Split(new string[] { pathSeparator }, System.StringSplitOptions.RemoveEmptyEntries);
            root.RemoveChildNode(menuItems);

            // set current level to root
            currentNode = root;
        }

        public void Select(string name)
        {
            // Only children of the current level are searched; an unknown name leaves the view
            // unchanged.
            DebugMenuTreeNode found = currentNode.FindChild(name);
            if (found != null)
            {
                currentNode = found;
            }
        }

        public void GoBack()
        {
            // Root is recognised by its name. Its parent is null, so it must not be followed.
            if (currentNode.name == "root")
            {
                return;
            }
            currentNode = currentNode.parent;
        }

        public Dictionary<string, UnityEngine.Events.UnityAction> GetActionList()
        {
            return currentNode.GetActionList();
        }

        /// <summary>
        /// Returns the live children list rather than a copy, or null when the level has none.
        /// </summary>
        public List<DebugMenuTreeNode> GetActionNodes()
        {
            return currentNode.GetChildren();
        }

        public void Clear()
        {
            // The view goes back to the root, since the submenu being shown is removed too.
            root.Clear();
            currentNode = root;
        }

        public bool IsAtRoot()
        {
            return currentNode == root;
        }
    }

    public class DebugMenuTreeNode
    {
        /// <summary>
        /// Null for root; AddChildNode sets it when a node is attached.
        /// </summary>
        public DebugMenuTreeNode parent;
        /// <summary>
        /// Created lazily on the first child and set back to null by Clear, so both null and empty
        /// mean no children.
        /// </summary>
        private List<DebugMenuTreeNode> children;

        public string name;
        /// <summary>
        /// Null for folder nodes and for parameter nodes, which keep their function in
        /// actionWithParameter.
        /// </summary>
        public UnityAction action;

        public DebugMenuTreeNode(string name, UnityAction action)
        {
            this.name = name;
            this.action = action;
        }

        public DebugMenuTreeNode FindChild(string childName)
        {
            // children empty
            if (children == null || children.Count == 0)
            {
                return null;
            }

            // search
            foreach (var child in children)
            {
                if (child.name == childName)
                {
                    return child;
                }
            }

            // not found
            return null;
        }

        public void AddChildNode(string[] path, UnityAction action)
        {
            // Example: ["Cheats","Gold"] finds or creates the Cheats folder under this node, then
            // recurses into it with ["Gold"], which adds the leaf.
            if (path.Length == 0)
            {
                return;
            }
            else if (path.Length == 1)
            {
                // path consists of clean node name
                AddChildNode(new DebugMenuTreeNode(path[0], action));
            }
            else
            {
                // get rid of first child - look for it or create it
                DebugMenuTreeNode firstChild = FindChild(path[0]);
                string[] restOfArray = RemoveFirstElement(path);

                if (firstChild == null)
                {
                    // Intermediate nodes are created with no action, and that is what makes them
                    // act as submenus.
                    firstChild = AddChildNode(new DebugMenuTreeNode(path[0], null));
                }

                firstChild.AddChildNode(restOfArray, action);
            }
        }

        /// <summary>
        /// Same walk as the plain overload; only the final segment becomes a
        /// DebugMenuTreeNodeWithParameter.
        /// </summary>
        public void AddChildNode(string[] path, UnityAction<string> action, string defaultParamValue)
        {
            if (path.Length == 0)
            {
                return;
            }
            else if (path.Length == 1)
            {
                // path consists of clean node name
                DebugMenuTreeNode node = new DebugMenuTreeNodeWithParameter(path[0], action, defaultParamValue);
                AddChildNode(node);
            }
            else
            {
                // get rid of first child - look for it or create it
                DebugMenuTreeNode firstChild = FindChild(path[0]);
                string[] restOfArray = RemoveFirstElement(path);

                if (firstChild == null)
                {
                    firstChild = AddChildNode(new DebugMenuTreeNode(path[0], null));
                }

                firstChild.AddChildNode(restOfArray, action, defaultParamValue);
            }
        }

        /// <summary>
        /// Returns the node now in the tree, either the new one or the existing node of the same
        /// name, so callers can keep descending.
        /// </summary>
        protected DebugMenuTreeNode AddChildNode(DebugMenuTreeNode childNode)
        {
            // check if exists
            DebugMenuTreeNode foundChild = FindChild(childNode.name);
            if (foundChild != null)
            {
                // On a duplicate name the actions are copied; the existing node keeps its type and
                // its children.
                foundChild.action = childNode.action;
                if (foundChild is DebugMenuTreeNodeWithParameter && childNode is DebugMenuTreeNodeWithParameter)
                    ((DebugMenuTreeNodeWithParameter)foundChild).actionWithParameter = ((DebugMenuTreeNodeWithParameter)childNode).actionWithParameter;
                return foundChild;
            }

            // add
            if (children == null)
            {
                children = new List<DebugMenuTreeNode>();
            }
            children.Add(childNode);
            childNode.parent = this;
            // Re-sorted on every insert so that button order follows the names.
            SortChildren();

            return childNode;
        }

        public void RemoveChildNode(string[] path)
        {
            if (path.Length == 0)
            {
                return;
            }
            else if (path.Length == 1)
            {
                // path consists of clean node name
                RemoveChildNode(path[0]);
            }
            else
            {
                // chop off first node - look for it
                DebugMenuTreeNode firstChild = FindChild(path[0]);

                if (firstChild != null)
                {
                    string[] restOfArray = RemoveFirstElement(path);
                    firstChild.RemoveChildNode(restOfArray);
                }
            }
        }

        /// <summary>
        /// After the child is removed, a non-root folder with no action that is left without
        /// children removes itself from its parent, and this can cascade. Trace: removing "A/B/C",
        /// where C was B's only child and B was A's only child, removes C, then B, then A, and
        /// stops at root.
        /// </summary>
        protected void RemoveChildNode(string childName)
        {
            DebugMenuTreeNode child = FindChild(childName);
            if (child != null)
            {
                children.Remove(child);

                if (name != "root" && action == null)
                {
                    if (children == null || children.Count == 0)
                    {
                        // we were left with no children, so remove yourself
                        parent.RemoveChildNode(name);
                    }
                }
            }
        }

        protected void SortChildren()
        {
            // Uses the culture-sensitive string CompareTo. Equal names cannot meet here, because
            // AddChildNode merges duplicates.
            children.Sort(delegate(DebugMenuTreeNode x, DebugMenuTreeNode y) {
                return x.name.CompareTo(y.name);
            });
        }

        /// <summary>
        /// Returns null both when no child matches and when the matching child has no action.
        /// </summary>
        public UnityAction GetActionForChild(string childName)
        {
            DebugMenuTreeNode child = FindChild(childName);
            if (child != null)
            {
                return child.action;
            }
            return null;
        }

        /// <summary>
        /// Null when this node never had children or was cleared, while an emptied list gives an
        /// empty dictionary. Sibling names are unique, so Add never meets a duplicate key.
        /// </summary>
        public Dictionary<string, UnityAction> GetActionList()
        {
            // empty
            if (children == null) { return null; }

            Dictionary<string, UnityAction> actionList = new Dictionary<string, UnityAction>();
            foreach (DebugMenuTreeNode child in children)
            {
                actionList.Add(child.name, child.action);
            }
            return actionList;
        }

        public void Clear()
        {
            if (children != null)
            {
                children.Clear();
            }
            children = null;
        }

        /// <summary>
        /// Copies all but the first segment, e.g. ["A","B","C"] gives ["B","C"]; callers only pass
        /// arrays of two or more segments.
        /// </summary>
        protected string[] RemoveFirstElement(string[] source)
        {
            var list = new List<string>(source);
            list.RemoveAt(0);
            return list.ToArray();
        }

        public List<DebugMenuTreeNode> GetChildren()
        {
            return children;
        }

        public virtual bool HasAction()
        {
            return action != null;
        }

        public virtual bool HasParameter()
        {
            return false;
        }

        public virtual string GetDefaultParameter()
        {
            return string.Empty;
        }

        /// <summary>
        /// Plain nodes ignore param.
        /// </summary>
        public virtual void InvokeAtion(string param)
        {
            if (action != null)
            {
                action();
            }
        }
    }

    public class DebugMenuTreeNodeWithParameter : DebugMenuTreeNode
    {
        public UnityAction<string> actionWithParameter;
        protected string defaultParamValue;

        /// <summary>
        /// The base action is null, so HasAction and InvokeAtion are overridden to use
        /// actionWithParameter.
        /// </summary>
        public DebugMenuTreeNodeWithParameter(string name, UnityAction<string> action, string defaultParamValue)
            : base(name, null)
        {
            this.actionWithParameter = action;
            this.defaultParamValue = defaultParamValue;
        }

        public override bool HasAction()
        {
            return actionWithParameter != null;
        }

        public override bool HasParameter()
        {
            return true;
        }

        public override string GetDefaultParameter()
        {
            return defaultParamValue;
        }

        public override void InvokeAtion(string param)
        {
            if (actionWithParameter != null)
            {
                actionWithParameter(param);
            }
        }
    }
}
