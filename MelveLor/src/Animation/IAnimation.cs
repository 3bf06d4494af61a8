/*
 * Contract for startable, stoppable animations that report completion and hold a completion
 * callback.
 */
using System;

namespace MelveLor.Animation
{

    public interface IAnimation
    {

        void Start();

        void Stop();

        bool IsCompleted
        {
            get;
        }

        Action Completed
        {
            get;
            set;
        }
    }
}
