using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi.Properties;

namespace NationalInstruments.VeriStand.RealTimeSequenceDefinitionApi
{
    /// <summary>
    /// This is the base class for all nodes.
    /// </summary>
    [Serializable]
    public abstract partial class BaseNode : INotifyPropertyChanged, ICloneable
    {
        /// <summary>
        /// Globally Unique ID used to track a type across refactorings
        /// </summary>
        private string uid;

        /// <summary>
        /// Description of a type
        /// </summary>
        private string description;

        /// <summary>
        /// Backing field for the ResXKey property
        /// </summary>
        private string resXKey;

        /// <summary>
        /// Parent node
        /// </summary>
        private BaseNode parent;

        /// <summary>
        /// The index of this node in the parent's children list.
        /// </summary>
        private int myIndex;

        /// <summary>
        /// A list of children
        /// </summary>
        private ObservableCollection<BaseNode> children;

        /// <summary>
        /// Public facing ReadOnlyObservable collection to access the children nodes
        /// </summary>
        private ReadOnlyObservableCollection<BaseNode> publicchildren;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseNode"/> class
        /// </summary>
        protected BaseNode()
        {
            this.parent = null;
            this.myIndex = -1;
            this.children = new ObservableCollection<BaseNode>();
            this.publicchildren = new ReadOnlyObservableCollection<BaseNode>(this.children);
            this.Description = String.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseNode"/> class as 
        /// a copy of an existing node.
        /// </summary>
        /// <param name="node"></param>
        protected BaseNode(BaseNode node)
            : this()
        {
            if (node == null) { throw new ArgumentNullException("node", "Attempted to copy from a null node"); }

            if (node.Uid != null)
            {
                // Strings are copied only when present. A null Uid or ResXKey stays null in the
                // copy.
                this.uid = String.Copy(node.Uid);
            }
            if (node.Description != null)
            {
                this.description = String.Copy(node.Description);
            }
            if (node.ResXKey != null)
            {
                this.resXKey = String.Copy(node.ResXKey);
            }

            for (int i = 0; i < node.Children.Count; i++)
            {
                BaseNode child = node.Children[i];
                // Each child is deep-copied through its own copy constructor, so every node type
                // needs a public or accessible constructor that takes its own type.
                this.InsertAndLinkChild(i, (BaseNode)Utilities.CallArbitraryConstructor(child.GetType(), new object[] { child }));
            }
        }

        #region Properties
        /// <summary>
        /// Gets or sets a textual description the node.
        /// </summary>
        [DefaultValue("")]
        [MultilineString]
        [PropertyUIDisplay("Description")]
        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                if (this.description != value)
                {
                    this.description = value;
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("Description"));
                }
            }
        }

        /// <summary>
        /// Gets or sets a globally unique ID that can be associated with a type to identify it across versions
        /// </summary>
        [DefaultValue("")]
        [IsInternal(true)]
        [PropertyUIDisplay("UID")]
        internal string Uid
        {
            get
            {
                return this.uid;
            }
            set
            {
                this.uid = value;
            }
        }

        /// <summary>
        /// Gets or sets ResX resource key.
        /// </summary>
        [DefaultValue("")]
        [IsInternal(true)]
        [PropertyUIDisplay("ResXKey")]
        public string ResXKey
        {
            get
            {
                return this.resXKey;
            }
            set
            {
                if (this.resXKey != value)
                {
                    this.resXKey = value;
                    this.OnPropertyChanged(this, new PropertyChangedEventArgs("ResXKey"));
                }
            }
        }

        /// <summary>
        /// Gets the RealTimeSequence Node Parent.
        /// </summary>
        [XmlIgnore]
        internal BaseNode Parent
        {
            get
            {
                return this.parent;
            }
        }

        /// <summary>
        /// Gets the Root Node.
        /// </summary>
        [XmlIgnore]
        internal RootNode Root
        {
            get
            {
                BaseNode current = this;

                // A node whose exact type is RootNode is skipped, because IsSubclassOf is false
                // for the type itself. Only strict subclasses end the walk.
                while (current != null && !current.GetType().IsSubclassOf(typeof(RootNode)))
                {
                    current = current.Parent;
                }
                return current as RootNode;
            }
        }

        /// <summary>
        /// Gets the RealTimeSequence Node's Children.
        /// </summary>
        [XmlIgnore]
        internal ReadOnlyObservableCollection<BaseNode> Children
        {
            get
            {
                return this.publicchildren;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this node is removable.
        /// </summary>
        /// <value><c>true</c> if this node is removable; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        internal bool IsRemovable
        {
            get
            {
                if (this.Parent == null)
                {
                    return false;
                }
                // Whether a node may be removed is decided by its parent's protection rule at this
                // node's index.
                return (!this.parent.CheckRemoveProtection(this.myIndex));
            }
        }

        /// <summary>
        /// Gets the index of this node in its parent's children
        /// </summary>
        [XmlIgnore]
        internal int Index
        {
            get
            {
                return this.myIndex;
            }
        }
        #endregion

        /// <summary>
        /// Called automatically before the node is serialized; used for first-stage pre-serialize cleanup.
        /// Base method recursively calls children first, then self.  Derived types should call base after
        /// calling children if applicable.
        /// </summary>
        internal virtual void OnSerializing()
        {
            foreach (BaseNode node in this.Children)
            {
                node.OnSerializing();
            }
        }

        /// <summary>
        /// Called automatically after the node is serialized; used for second-stage post-serialize cleanup.
        /// Base method recursively calls children first then self.  Derived types should call base after
        /// calling children if applicable.
        /// </summary>
        internal virtual void OnSerialized()
        {
            foreach (BaseNode node in this.Children)
            {
                node.OnSerialized();
            }
        }

        /// <summary>
        /// Called automatically after the node is deserialized: used for post-deserialize setup.
        /// Base method recursively calls children first, then self.  Derived types should call base after
        /// calling children if applicable.
        /// </summary>
        internal virtual void OnDeserialized()
        {
            foreach (BaseNode node in this.Children)
            {
                node.OnDeserialized();
            }
        }

        /// <summary>
        /// Removes this node; only works if this node is not protected by its parent
        /// </summary>
        internal bool Remove()
        {
            if (this.IsRemovable)
            {
                return this.Parent.RemoveChild(this);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Computes the node path.
        /// </summary>
        /// <returns>A list of indices that locates this node from the root containing node.</returns>
        internal List<int> ComputeNodePath()
        {
            List<int> path = new List<int>();

            // Walks upward, collecting each node's index, and the root contributes none. For
            // example, a path of [0, 2] means child 2 of the root's child 0.
            for (BaseNode Current = this; Current.Parent != null; Current = Current.Parent)
            {
                path.Add(Current.Index);
            }

            path.Reverse();

            return path;
        }

        /// <summary>
        /// Inserts the child at the specified index, and sets up the linked list.
        /// </summary>
        /// <param name="Index">The index.</param>
        /// <param name="Child">The child.</param>
        internal void InsertAndLinkChild(int Index, BaseNode Child)
        {
            if (Child == null)
            {
                throw new ArgumentNullException("Child", "Child cannot be null");
            }

            // Appending at Count leaves existing indices unchanged, so the reindexing pass is
            // skipped.
            bool updatechildrenindices = !(Index == (this.children.Count));

            this.children.Insert(Index, Child);
            Child.myIndex = Index;
            Child.parent = this;

            if (updatechildrenindices)
            {
                UpdateChildIndices();
            }
        }
        /// <summary>
        /// Removes the child at the specified index and unlinks the RealTimeSequence Node.
        /// </summary>
        /// <param name="Index">The index.</param>
        internal void RemoveAndUnlinkChild(int Index)
        {
            BaseNode Child;
            this.RemoveAndUnlinkChild(Index, out Child);
        }

        /// <summary>
        /// Removes the child at the specified index and unlinks the RealTimeSequence Node.
        /// </summary>
        /// <param name="Index">The index.</param>
        /// <param name="Child">The RealTimeSequence Node removed from the list.</param>
        internal void RemoveAndUnlinkChild(int Index, out BaseNode Child)
        {
            // Removing the last child needs no reindex. Removing any earlier child shifts the ones
            // after it.
            bool updatechildrenindices = !(Index == (this.children.Count - 1));

            Child = this.children[Index];
            this.children.RemoveAt(Index);
            Child.myIndex = -1;
            Child.parent = null;

            if (updatechildrenindices)
            {
                UpdateChildIndices();
            }
        }

        /// <summary>
        /// Updates the child indices.
        /// </summary>
        internal void UpdateChildIndices()
        {
            for (int i = 0; i < this.children.Count; i++)
            {
                if (this.children[i].myIndex != i)
                {
                    this.children[i].myIndex = i;
                }
            }
        }

        /// <summary>
        /// Returns true if the child node at the specified index is protected from removal
        /// </summary>
        /// <param name="index">The index of the child node to consider</param>
        /// <returns>true if the child at the specified <paramref name="index"/> is protected from removal, false if the child can be removed safely</returns>
        internal virtual bool CheckRemoveProtection(int index)
        {
            if (index < 0 || index >= this.Children.Count)
            {
                throw new ArgumentOutOfRangeException("index", index, "index must be positive and less then the number of children");
            }
            return false;
        }

        /// <summary>
        /// Determines whether the specified child type can be inserted at the specified index
        /// </summary>
        /// <param name="index">The index to consider</param>
        /// <param name="type">A type that is a descendant of <see cref="BaseNode"/></param>
        /// <returns>true if the specified <paramref name="type"/> can be inserted at the specified 
        /// <paramref name="index"/>, false otherwise</returns>
        internal virtual bool IsChildTypeInsertableAt(int index, Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type", "type cannot be null");
            }

            if (index < 0 || index > this.children.Count
                || !(type.IsSubclassOf(typeof(BaseNode)) || type == typeof(BaseNode)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the child of this node at the specified zero-based index.
        /// </summary>
        /// <param name="index">The zero-based index of the child to get</param>
        /// <returns>BaseNode instance at the specified index</returns>
        internal BaseNode GetChild(int index)
        {
            return this.children[index];
        }

        /// <summary>
        /// Sets the child of this node at the specified zero-based index.
        /// </summary>
        /// <param name="index">Zero-based index of the child to set</param>
        /// <param name="child">A non-null node to set as the child at <paramref name="index"/></param>
        internal void SetChild(int index, BaseNode child)
        {
            if (child == null)
            {
                throw new ArgumentNullException("child", "child cannot be null");
            }
            // no change
            if (child == this.children[index])
            {
                return;
            }
            // make sure child is unique
            if (child.parent != null)
            {
                throw new ArgumentException("child is already attached to another parent", "child");
            }
            // check that child is of compatible type
            if (child.GetType() != this.children[index].GetType())
            {
                Type childType = child.GetType();
                Type existingType = this.children[index].GetType();
                bool typematch = false;
                // The new child must be the same type or a subclass of the old child's type or an
                // ancestor below BaseNode. This keeps, for example, loop bodies as Block.
                while (existingType != typeof(BaseNode))
                {
                    if (childType.IsSubclassOf(existingType))
                    {
                        typematch = true;
                        break;
                    }
                    existingType = existingType.BaseType;
                }
                if (!typematch)
                {
                    throw new ArgumentException("New child type is not compatible with old child type", "child");
                }
            }
            // removed old child
            BaseNode oldchild = this.children[index];
            // The old child is fully detached so it can be inserted elsewhere later.
            oldchild.myIndex = -1;
            oldchild.parent = null;
            // setup new child
            child.myIndex = index;
            child.parent = this;
            this.children[index] = child;
        }

        /// <summary>
        /// Inserts the specified RealTimeSequenceNode as a child to this node at a particular location.
        /// </summary>
        /// <param name="index">Index to insert at</param>
        /// <param name="child">RealTimeSequenceNode to insert</param>
        /// <exception cref="ArgumentNullException">child was a null value</exception>
        /// <exception cref="ArgumentException">child was already associated with another parent node</exception>
        /// <exception cref="ArgumentOutOfRangeException">index was less than 0 or greater than the number of existing nodes</exception>
        /// <exception cref="InvalidOperationException">A node of the type specified by <paramref name="child"/>
        /// cannot be inserted at the specified index given the current implementation of the node type
        /// identified by the current instance.</exception>
        internal void InsertChild(int index, BaseNode child)
        {
            if (child == null)
            {
                throw new ArgumentNullException("child", "Cannot insert a null node");
            }

            if (child.parent != null)
            {
                throw new ArgumentException("This node is attached to another node; it must be removed before inserting it", "child");
            }

            if (index < 0 || index > this.children.Count)
            {
                throw new ArgumentOutOfRangeException("index", index, "Index must be positive and less than the current number of children");
            }

            // The per-type insertion rule is checked only after the null, parent and range checks.
            if (!IsChildTypeInsertableAt(index, child.GetType()))
            {
                throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, "Cannot insert node of type '{0}' at index '{1}'.", child.GetType().Name, index));
            }

            this.InsertAndLinkChild(index, child);
        }

        /// <summary>
        /// Replaces the requested currentChild with the newChild
        /// </summary>
        /// <param name="currentChild">BaseNode to replace</param>
        /// <param name="newChild">BaseNode to insert in place of the currentChild</param>
        internal void ReplaceChild(BaseNode currentChild, BaseNode newChild)
        {
            int index = currentChild.Index;
            // If the current child is protected, RemoveChildAt throws before anything is inserted.
            this.RemoveChild(currentChild);
            this.InsertChild(index, newChild);
        }

        /// <summary>
        /// This is a convenience method for RealTimeSequenceNode.InsertChild(this.ChildNodeCount, child)
        /// </summary>
        /// <param name="child">RealTimeSequenceNode to insert</param>
        /// <exception cref="ArgumentNullException">child was a null value</exception>
        /// <exception cref="ArgumentException">child was already associated with another parent node</exception>
        /// <exception cref="InvalidOperationException">A node of the type specified by <paramref name="child"/>
        /// cannot be inserted at the specified index given the current implementation of the node type
        /// identified by the current instance.</exception>
        internal void AppendChild(BaseNode child)
        {
            this.InsertChild(this.children.Count, child);
        }

        /// <summary>
        /// Removes the specified child, if supported
        /// </summary>
        /// <param name="child">Child node to remove</param>
        /// <returns>True if the child was removed successfully, false otherwise</returns>
        internal bool RemoveChild(BaseNode child)
        {
            if (child.parent != this || !this.children.Contains(child))
            {
                return false;
            }

            // A child whose parent is this node but which is not in the list returns false instead
            // of throwing.
            this.RemoveChildAt(child.myIndex);
            return true;
        }

        /// <summary>
        /// Removes the child located at the specified zero-based index, if supported
        /// </summary>
        /// <param name="index">Child index to remove</param>
        internal void RemoveChildAt(int index)
        {
            if (CheckRemoveProtection(index))
            {
                throw new InvalidOperationException();
            }

            this.RemoveAndUnlinkChild(index);
        }

        /// <summary>
        /// This is a convenience method for RealTimeSequenceNode.GetChildren(0, this.ChildNodeCount).
        /// </summary>
        /// <returns>An array of all child notes associated with this node</returns>
        internal BaseNode[] GetChildren()
        {
            return this.GetChildren(0, this.children.Count);
        }
        /// <summary>
        /// This is a convenience method for RealTimeSequenceNode.GetChildren(start, this.ChildNodeCount - start).
        /// </summary>
        /// <param name="start">Index of the first child to retrieve</param>
        /// <returns>An array of child nodes starting at <paramref name="start"/> and continuing to the last valid index</returns>
        internal BaseNode[] GetChildren(int start)
        {
            return this.GetChildren(start, this.children.Count - start);
        }

        /// <summary>
        /// Gets a range of child nodes beginning at <paramref name="start"/> and ending at <paramref name="start"/> + <paramref name="count"/> - 1
        /// </summary>
        /// <param name="start">First child to retrieve</param>
        /// <param name="count">Numbers of children to retrieve</param>
        /// <returns>An array of the specified children</returns>
        /// <exception cref="ArgumentOutOfRangeException">start was negative or greater than ChildNodeCount</exception>
        /// <remarks>If <paramref name="count"/> is greater than the number of available nodes, the returned array will contain only the available nodes</remarks>
        internal BaseNode[] GetChildren(int start, int count)
        {
            // A count of zero or less returns an empty array before start is validated.
            if (count <= 0)
            {
                return new BaseNode[0];
            }
            if (start < 0 || start >= this.children.Count)
            {
                throw new ArgumentOutOfRangeException("start", start, "start must be positive and less than the number of child nodes");
            }

            if (start + count > this.children.Count)
            {
                count = this.children.Count - start;
            }

            // The children are copied so the caller's array stays valid if the collection changes.
            return new List<BaseNode>(this.children).GetRange(start, count).ToArray();
        }

        /// <summary>
        /// This is a convenience method for RealTimeSequenceNode.ClearChildren(0, this.ChildNodeCount)
        /// </summary>
        /// <returns>True if successful, false if a child prohibits removal</returns>
        internal bool ClearChildren()
        {
            return this.ClearChildren(0, this.children.Count);
        }
        /// <summary>
        /// This is a convenience method for RealTimeSequenceNode.ClearChildren(start, this.ChildNodeCount - start)
        /// </summary>
        /// <param name="start">First child to remove</param>
        /// <returns>True if successful, false if a child prohibits removal</returns>
        /// <exception cref="ArgumentOutOfRangeException">start was negative or greater than ChildNodeCount</exception>
        internal bool ClearChildren(int start)
        {
            return this.ClearChildren(start, this.children.Count - start);
        }
        /// <summary>
        /// Removes a range of child nodes beginning at <paramref name="start"/> and ending at <paramref name="start"/> + <paramref name="count"/> - 1
        /// </summary>
        /// <param name="start">First child to remove</param>
        /// <param name="count">Numbers of children to remove</param>
        /// <returns>True if successful, false if a child prohibits removal</returns>
        /// <exception cref="ArgumentOutOfRangeException">start was negative or greater than ChildNodeCount</exception>
        /// <remarks>If <paramref name="count"/> is greater than the number of available nodes, the node removal will stop when the last node is reached</remarks>
        internal bool ClearChildren(int start, int count)
        {
            if (count <= 0)
            {
                return true;
            }
            if (start < 0 || start >= this.children.Count)
            {
                throw new ArgumentOutOfRangeException("start", start, "start must be >= 0 and < children.Count");
            }

            if (start + count > this.children.Count)
            {
                count = this.children.Count - start;
            }

            // Protection is checked for the whole range before anything is removed, so a refusal
            // leaves every child in place.
            for (int i = start; i < start + count; ++i)
            {
                if (this.CheckRemoveProtection(i))
                {
                    return false;
                }
            }
            // Clearing everything detaches each child and then clears in one step, avoiding
            // repeated reindexing.
            if (start == 0 && count == this.children.Count)
            {
                foreach (BaseNode child in this.children)
                {
                    child.myIndex = -1;
                    child.parent = null;
                }
                this.children.Clear();
            }
            else
            {
                // Removal runs from the end backward, so the indices still to be removed stay
                // valid.
                for (int i = start + count - 1; i >= start; --i)
                {
                    this.RemoveAndUnlinkChild(i);
                }
            }
            return true;
        }

        /// <summary>
        /// Finds the first node in the node's set of children that matches the specified <paramref name="predicate"/>
        /// </summary>
        /// <typeparam name="T">A type derived from <see cref="BaseNode"/></typeparam>
        /// <param name="predicate">A delegate that represents the conditions to search for</param>
        /// <returns>The first instance, if any, that satisfies <paramref name="predicate"/></returns>
        internal T Find<T>(Predicate<T> predicate) where T : BaseNode
        {
            T returnValue = null;
            foreach (BaseNode node in this.GetChildren())
            {
                T child = node as T;
                if (child != null && predicate(child))
                {
                    returnValue = child;
                    break;
                }
            }
            return returnValue;
        }
        private BaseNode Find(Predicate<BaseNode> predicate)
        {
            return this.Find<BaseNode>(predicate);
        }

        /// <summary>
        /// Finds all instances in the node's set of children that match the specified <paramref name="predicate"/>
        /// </summary>
        /// <typeparam name="T">A type derived from <see cref="BaseNode"/></typeparam>
        /// <param name="predicate">A delegate that represents the conditions to search for</param>
        /// <returns>An array of instances that satisfy <paramref name="predicate"/></returns>
        private T[] FindAll<T>(Predicate<T> predicate) where T : BaseNode
        {
            List<T> nodes = new List<T>();
            foreach (BaseNode node in this.GetChildren())
            {
                T child = node as T;
                if (child != null && predicate(child))
                {
                    nodes.Add(child);
                }
            }
            return nodes.ToArray();
        }
        private BaseNode[] FindAll(Predicate<BaseNode> predicate)
        {
            return this.FindAll<BaseNode>(predicate);
        }

        /// <summary>
        /// Finds the first node in the node's set of children that matches the specified <paramref name="predicate"/>
        /// </summary>
        /// <typeparam name="T">A type derived from <see cref="BaseNode"/></typeparam>
        /// <param name="predicate">A delegate that represents the conditions to search for</param>
        /// <returns>The first instance, if any, that satisfies <paramref name="predicate"/></returns>
        internal T FindRecursive<T>(Predicate<T> predicate) where T : BaseNode
        {
            T returnValue = null;
            foreach (BaseNode node in this.GetChildren())
            {
                T child = node as T;
                if (child != null)
                {
                    if (predicate(child))
                    {
                        returnValue = child;
                        break;
                    }
                }
                // A child that does not match, of type T or not, is searched below.
                returnValue = node.FindRecursive(predicate);
                if (returnValue != null)
                {
                    break;
                }
            }
            return returnValue;
        }
        private BaseNode FindRecursive(Predicate<BaseNode> predicate)
        {
            return this.FindRecursive<BaseNode>(predicate);
        }

        /// <summary>
        /// Finds all instances in the node's set of children that match the specified <paramref name="predicate"/>
        /// </summary>
        /// <typeparam name="T">A type derived from <see cref="BaseNode"/></typeparam>
        /// <param name="predicate">A delegate that represents the conditions to search for</param>
        /// <returns>An array of instances that satisfy <paramref name="predicate"/></returns>
        internal T[] FindAllRecursive<T>(Predicate<T> predicate) where T : BaseNode
        {
            List<T> nodes = new List<T>();
            foreach (BaseNode node in this.GetChildren())
            {
                T child = node as T;
                if (child != null && predicate(child))
                {
                    nodes.Add(child);
                }
                // Unlike FindRecursive, this descends into every child, including the ones that
                // matched.
                nodes.AddRange(node.FindAllRecursive(predicate));
            }
            return nodes.ToArray();
        }
        private BaseNode[] FindAllRecursive(Predicate<BaseNode> predicate)
        {
            return this.FindAllRecursive<BaseNode>(predicate);
        }

        /// <summary>
        /// Called when a property changes to raise the PropertyChanged event.
        /// </summary>
        /// <param name="sender">Sender information</param>
        /// <param name="args">EventArgs that carry the name of the changed property</param>
        internal virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(sender, args);
            }
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// Uses the copy constructor that duplicates the object.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            // Cloning relies on the same copy-constructor convention as the BaseNode copy
            // constructor.
            return Utilities.CallArbitraryConstructor(this.GetType(), new object[] { this }) as BaseNode;
        }
    }
}
