using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace ZalraNia.Model.DatabaseEngine
{
    /// <summary>
    /// 对于内部程序结构体的查询
    /// </summary>
    public interface IDatabaseContext
    {
        /// <summary>
        /// Customers are returned as Tree nodes, matching TreeType.Customer rather than a separate
        /// type.
        /// </summary>
        ObservableCollection<Tree> GetCustomer();
        /// <summary>
        /// 获取检验例表,
        /// </summary>
        List<Test> TestList();
        /// <summary>
        /// 代替SaveChanges
        /// </summary>
        void ApplyChanges();
        /// <summary>
        /// 增加要检验的客户端
        /// </summary>
        void AddCustomer(Tree Customer);
        /// <summary>
        /// 获取所有的节点
        /// </summary>
        List<Tree> Nodes { get; }
        /// <summary>
        /// 获取所有的device节点,
        /// </summary>
        List<Tree> Devices { get; }
        /// <summary>
        /// 获取所有的容器
        /// </summary>
        List<Tree> ContainerItems { get; }
        /// <summary>
        /// Discards pending edits not yet committed by ApplyChanges.
        /// </summary>
        void CancelChanges();
        /// <summary>
        /// Takes Object, so callers pass any tracked entity, not only Tree nodes.
        /// </summary>
        void Remove(Object item);
        /// <summary>
        /// 处理数据库
        /// </summary>
        void Dispose();

        /// <summary>
        /// 获取字段
        /// </summary>
        List<string> GetDatabaseFiledsByType(Type type);
        /// <summary>
        /// 找到Customer
        /// </summary>
        Tree Customer { get; }

        /// <summary>
        /// 刷新界面
        /// </summary>
        void Refresh();
        /// <summary>
        /// 查询
        /// </summary>
        Task<ObservableCollection<Tree>> Search(SearchSettings settings);
        /// <summary>
        /// Synchronous counterpart to Search, returning the same collection type.
        /// </summary>
        ObservableCollection<Tree> SearchOnly(SearchSettings settings);
        /// <summary>
        /// The generated id depends on the node type, so each TreeType has its own id space.
        /// </summary>
        string GenerateUniqueIdForNode(TreeType NodeType);
        /// <summary>
        /// id是否可用
        /// </summary>
        bool IsIdValid(string ShortName, Tree Node);
        /// <summary>
        /// Position sets where the named column appears in its grid.
        /// </summary>
        void SetColumnOrder(String name, int position);
        /// <summary>
        /// Looks a grid up by its string id together with its column layout.
        /// </summary>
        Grid GetGridWithColumns(String gridId);
    }
}
