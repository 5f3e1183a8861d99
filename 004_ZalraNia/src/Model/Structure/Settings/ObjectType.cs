using System;

namespace ZalraNia.Model.Structure.Settings
{
    /// <summary>
    /// 作为被检验对象.ObjectType
    /// </summary>
    public enum ObjectType {
        /// <summary>
        /// 客户类型
        /// </summary>
        Customer,
        /// <summary>
        /// 建筑物
        /// </summary>
        Building,
        /// <summary>
        /// 设备
        /// </summary>
        Device,
        /// <summary>
        /// object
        /// </summary>
        Object,
        /// <summary>
        /// other
        /// </summary>
        Other
    };
}
