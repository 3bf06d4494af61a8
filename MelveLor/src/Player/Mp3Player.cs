/*
 * Plays a sound file from the application's base directory, creating a new MediaPlayer on each
 * call, so overlapping calls play at the same time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;

namespace MelveLor.Player
{
    /// <summary>
    /// 播放程序目录下的声音文件
    /// </summary>
    public sealed class Mp3Player
    {
        /// <summary>
        /// 播放中的播放器：播完前保持引用，以免被回收而中断
        /// </summary>
        private static readonly List<MediaPlayer> playing = new List<MediaPlayer>();

        /// <summary>
        /// 播放
        /// </summary>
        /// <param name="file">程序目录下的文件名</param>
        public void Play(string file)
        {
            var player = new MediaPlayer();
            // Whether playback ends or fails, the player is removed from the static list and
            // closed, which drops the reference that kept it alive.
            player.MediaEnded += (s, e) => { playing.Remove(player); player.Close(); };
            player.MediaFailed += (s, e) => { playing.Remove(player); player.Close(); };
            playing.Add(player);
            player.Open(new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file)));
            player.Play();
        }
    }
}
