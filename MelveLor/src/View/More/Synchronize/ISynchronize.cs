/*
 * Contract for a disposable synchronizer of data of type T with a settable Interval. It is started
 * with Begin, halted with Stop and queried on demand with GetOrSync, and results arrive through
 * ResultInfo callbacks.
 */
using System;

using Selvania.Model;

namespace MelveLor.View.More.Synchronize
{

    public interface ISynchronize<T> : IDisposable
    {
        void Begin(Action<ResultInfo<T>> callback = null);

        void Stop();
        /// <summary>
        /// 获取或同步数据
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        void GetOrSync(Action<ResultInfo<T>> callback);

        /// <summary>
        /// 同步时间间隔
        /// </summary>
        int Interval
        {
            get;
            set;
        }
    }

}
