using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ZalraNia.Model.DatabaseEngine;
using ZalraNia.Model.Structure;

namespace ZalraNia.ViewModel
{
    /// <summary>
    /// Lists the places the given nodes can be moved to.
    /// </summary>
    public class MoveNodesViewModel : ModalViewModel
    {
        #region Pola i Stałe

        /// <summary>
        /// Pole określające węzły do przeniesienia
        /// </summary>
        private List<Tree> _nodes;

        private IDatabaseContext context;

        private Tree _selectedNode;

        #endregion Pola i Stałe

        #region Konstruktory

        public MoveNodesViewModel(IDatabaseContext Context, List<Tree> NodesToMove)
        {
            _nodes = NodesToMove;
            context = Context;
        }

        #endregion Konstruktory

        #region Metody prywatne

        /// <summary>
        /// Returns the ids of the direct children of the given node only.
        /// </summary>
        private List<Int64> prepareChildList(Tree Root)
        {
            List<Int64> _result = new List<Int64>();
            foreach (var item in Root.Childs)
            {
                _result.Add(item.Id);
            }
            return _result;
        }

        /// <summary>
        /// Collects all descendants of every node to move, at any depth; any
        /// exception leaves the ids gathered so far.
        /// </summary>
        private List<Int64> prepareChildList()
        {
            List<Int64> _result = new List<Int64>();
            Stack<Tree> _pending = new Stack<Tree>();
            foreach (var _root in _nodes)
            {
                if (_root != null)
                    _pending.Push(_root);
            }
            try
            {
                while (_pending.Count > 0)
                {
                    Tree _current = _pending.Pop();
                    var _list = prepareChildList(_current);
                    if (_list != null && _list.Count > 0)
                        _result.AddRange(_list);
                    foreach (var item in _current.Childs)
                    {
                        if (item != null)
                            _pending.Push(item);
                    }
                }
            }
            catch (Exception)
            {
            }
            return _result;
        }

        #endregion Metody prywatne

        #region Właściwości

        /// <summary>
        /// Pobiera Listę wszystkich drzew
        /// </summary>
        public List<Tree> ContainerItems
        {
            // Built anew on every read. Drops the places sharing the first node's short name and
            // all descendants of the nodes to move, e.g. their own child folders; with no nodes to move
            // this throws.
            get
            {
                var _node = _nodes.FirstOrDefault<Tree>();
                List<Tree> _all = context.ContainerItems.Where(t => t.ShortName != _node.ShortName).ToList<Tree>();
                List<Int64> _childIds = prepareChildList();
                List<Tree> _readyToReturn = new List<Tree>();
                foreach (var item in _all)
                {
                    if (item != null && !_childIds.Contains(item.Id))
                        _readyToReturn.Add(item);
                }
                return _readyToReturn;
            }
        }

        /// <summary>
        /// Pobiera wybrany węzeł
        /// </summary>
        public Tree SelectedNode
        {
            get
            {
                return _selectedNode;
            }
            set
            {
                _selectedNode = value;
                RaisePropertyChanged("SelectedNode");
            }
        }
        #endregion Właściwości

        #region Metody

        /// <summary>
        /// Clears the list passed in, so the caller's list is emptied too.
        /// </summary>
        public override void Dispose()
        {
            _selectedNode = null;
            if (_nodes != null)
            {
                _nodes.Clear();
            }
            _nodes = null;
            base.Dispose();
        }

        #endregion Metody
    }
}
