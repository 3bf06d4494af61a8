/*
 * Base fields shared by every locally stored entity, plus three small entity types: employees,
 * per-shop sync markers and per-module switches. DataBase matches rows only by OfflineId; OnlineId
 * plays no part in local storage.
 */
using Selvania.Common;
using System;

namespace Selvania.Model
{
    /// <summary>
    /// 本地数据库实体的基类：OnlineId 为后台的编号，OfflineId 为本地的主键
    /// </summary>
    public abstract class EntityBase : PropertyChangedBase
    {
        public long OnlineId { get; set; }

        /// <summary>
        /// If left at 0, DataBase.Add assigns the next number after the current maximum on insert.
        /// </summary>
        public long OfflineId { get; set; }

        /// <summary>
        /// 所属店铺（user_id）
        /// </summary>
        public string UserId { get; set; }

        public string Creator { get; set; }

        public DateTime CreatedDate { get; set; }

        public string Modifier { get; set; }

        public DateTime ModifyDate { get; set; }

        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// 员工
    /// </summary>
    public class Employee : EntityBase
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// 同步记录：每个店铺每张表一行，ModifyDate 为最后一次同步的时间
    /// </summary>
    public class SyncRecord : EntityBase
    {
        public string TableName { get; set; }
    }

    /// <summary>
    /// 本机的模块开关：每个 ModuleCode、ConfigCode 一行
    /// </summary>
    public class LocalModuleConfig : EntityBase
    {
        public string ModuleCode { get; set; }

        public string ConfigCode { get; set; }

        public bool IsEnabled { get; set; }
    }
}
