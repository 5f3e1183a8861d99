/*
 * Lists the devices that a set of tree nodes could be moved under, leaving out the first node's
 * own children and grandchildren. Only the first node of the list passed in is ever looked at.
 */
using ZalraNia.Model.DatabaseEngine;
using ZalraNia.Model.Structure;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalraNia.ViewModel
{
    public class MoveTestViewModel : ModalViewModel
    {
        List<Tree> _nodes;
        IDatabaseContext context;
        public MoveTestViewModel(IDatabaseContext Context, List<Tree> NodesToMove)
        {
            _nodes = NodesToMove;
            context = Context;
        }

        /// <summary>
        /// Rebuilt on every read. It takes all devices from the context, drops those sharing the
        /// first node's ShortName, then drops any whose Id is among that node's descendants two
        /// levels deep. Null entries are skipped.
        /// </summary>
        public List<Tree> ContainerItems
        {
            get
            {
                var _node = _nodes.FirstOrDefault();
                List<Tree> _availableNodes = context.Devices.Where(t => t.ShortName != _node.ShortName).ToList();
                List<long> _childrensIds = prepareChildList();
                List<Tree> _deviceNodes = new List<Tree>();
                foreach (var __node in _availableNodes)
                {
                    if (__node != null && !_childrensIds.Contains(__node.Id))
                    {
                        _deviceNodes.Add(__node);
                    }
                }
                return _deviceNodes;
            }
        }

        /// <summary>
        /// Returns the Ids of the direct children of one node only, in child order.
        /// </summary>
        List<long> prepareChildList(Tree Root)
        {
            List<long> _ret = new List<long>();

            foreach (Tree _child in Root.Childs)
            {
                _ret.Add(_child.Id);
            }

            return _ret;
        }

        /// <summary>
        /// Example: a root with children 5 and 6, where 5 has child 9, gives [5, 6, 9], and deeper
        /// levels are not visited. An exception stops the walk and returns the ids gathered so far.
        /// An empty node list gives an empty result.
        /// </summary>
        List<long> prepareChildList()
        {
            List<long> _ret = new List<long>();
            var _root = _nodes.FirstOrDefault();
            if (_root != null)
            {
                try
                {
                    List<long> _data = prepareChildList(_root);
                    if (_data != null && _data.Count > 0)
                    {
                        _ret.AddRange(_data);
                    }

                    foreach (var _tmp in _root.Childs)
                    {


                        _data = prepareChildList(_tmp);
                        if (_data != null && _data.Count > 0)
                        {
                            _ret.AddRange(_data);
                        }
                    }

                }
                catch (Exception) { }
            }
            return _ret;
        }




        private Tree _selectedNode;

        public Tree SelectedNode
        {
            get { return _selectedNode; }
            set
            {
                _selectedNode = value;
                RaisePropertyChanged("SelectedNode");
            }
        }

        /// <summary>
        /// Clearing empties the very list the caller passed to the constructor, because that list
        /// is kept by reference.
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
    }
}
