/*
 * Saves one local on/off switch for a module setting, keyed by module code plus config code, in
 * the local database. An existing row is updated and a missing one is added. Errors are logged and
 * returned as a failed ResultInfo with a message instead of being thrown.
 */
using System;
using System.Linq;
using Selvania.Common;
using Selvania.Model;

namespace MelveLor.View.More.Synchronize
{
  /// <summary>  
  /// 本机的模块开关（本地数据库，DataHelper.GetLocalUseMuduleConfigIsEnabled 读取）  
  /// </summary>  
  public sealed class SyncUserModuleConfig
  {
    /// <summary>
    /// 保存本机的模块开关：有则修改，无则添加
    /// </summary>
    public ResultInfo<bool> UpdateIsEnabled(string moduleCode, string configCode, bool isEnabled)
    {
      var result = new ResultInfo<bool>();
      try
      {
        using (var db = new DataBase())
        {
          // The lookup matches on both codes, so when several rows match only the first one is
          // updated.
          var config = db.Set<LocalModuleConfig>().FirstOrDefault(q => q.ModuleCode == moduleCode && q.ConfigCode == configCode);
          if (config == null)
          {
            db.Add(new LocalModuleConfig { ModuleCode = moduleCode, ConfigCode = configCode, IsEnabled = isEnabled, CreatedDate = DateTime.Now, ModifyDate = DateTime.Now });
          }
          else
          {
            config.IsEnabled = isEnabled;
            config.ModifyDate = DateTime.Now;
            db.Update(config);
          }
        }
        // Success is set only after the using block has disposed the context without an exception.
        result.IsSucc = result.Data = true;
      }
      catch (Exception ex)
      {
        AppLogger.Error(ex.Message, ex);
        result.Msg = "保存配置期间，应用程序发生错误";
      }
      return result;
    }
  }
}
