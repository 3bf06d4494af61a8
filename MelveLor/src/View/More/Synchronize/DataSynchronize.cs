/*
 * Gives one shared access point to a set of synchronizers, each created lazily on first use and
 * then reused. BeginAll and StopAll start or stop five of them in a fixed order: user config,
 * print config, product category, employee and printer association. Products, members and user
 * module config are reached only through their properties, so callers start those themselves.
 */
using Selvania.Common;
using Selvania.Model;
using Selvania.DAL;
using Selvania.Model.Map;

namespace MelveLor.View.More.Synchronize
{
  public class DataSynchronize
  {
    /// <summary>  
    /// 单例实例  
    /// </summary>  
    private static DataSynchronize instance;

    private SyncUserConfig syncUserConfig;
    private SyncPrintConfig syncPrintConfig;
    private SyncProductCategory syncProductCategory;
    private SyncProduct syncProduct;
    private SyncEmployee syncEmployee;
    private SyncPrinterAssociation syncPrinterAssociation;
    private SyncMember syncMember;
    private SyncUserModuleConfig syncUserModuleConfig;

    /// <summary>
    /// Private so that the Instance property is the only way to get an object.
    /// </summary>
    private DataSynchronize()
    {
    }

    /// <summary>
    /// Reading each property here creates that synchronizer on first use, then calls Begin with no
    /// callback.
    /// </summary>
    public void BeginAll()
    {
      SyncUserConfig.Begin();
      SyncPrintConfig.Begin();
      SyncProductCategory.Begin();
      SyncEmployee.Begin();
      SyncPrinterAssociation.Begin();
    }

    /// <summary>
    /// Stops the same five as BeginAll. Reading a property that was never used creates a fresh
    /// synchronizer just to stop it.
    /// </summary>
    public void StopAll()
    {
      SyncUserConfig.Stop();
      SyncPrintConfig.Stop();
      SyncProductCategory.Stop();
      SyncEmployee.Stop();
      SyncPrinterAssociation.Stop();
    }

    /// <summary>
    /// Built on the first read; later reads return the same object.
    /// </summary>
    public static DataSynchronize Instance
    {
      get { return instance ?? (instance = new DataSynchronize()); }
    }

    /// <summary>
    /// Each property builds its synchronizer on first access and returns that same object
    /// afterwards.
    /// </summary>
    public SyncUserConfig SyncUserConfig
    {
      get
      {
        return syncUserConfig ?? (syncUserConfig = new SyncUserConfig());
      }
    }
    public SyncPrintConfig SyncPrintConfig
    {
      get
      {
        return syncPrintConfig ?? (syncPrintConfig = new SyncPrintConfig());
      }
    }
    public SyncProductCategory SyncProductCategory
    {
      get
      {
        return syncProductCategory ?? (syncProductCategory = new SyncProductCategory());
      }
    }
    public SyncProduct SyncProduct
    {
      get
      {
        return syncProduct ?? (syncProduct = new SyncProduct());
      }
    }
    public SyncEmployee SyncEmployee
    {
      get { return syncEmployee ?? (syncEmployee = new SyncEmployee()); }
    }
    public SyncPrinterAssociation SyncPrinterAssociation
    {
      get { return syncPrinterAssociation ?? (syncPrinterAssociation = new SyncPrinterAssociation()); }
    }
    public SyncMember SyncMember
    {
      get { return syncMember ?? (syncMember = new SyncMember()); }
    }
    public SyncUserModuleConfig SyncUserModuleConfig
    {
      get { return syncUserModuleConfig ?? (syncUserModuleConfig = new SyncUserModuleConfig()); }
    }
  }
}
