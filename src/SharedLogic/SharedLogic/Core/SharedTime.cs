using System;
using ConcreteSharedLogic.src;
using Networking;
using UnityEngine;

namespace SharedLogic.SharedLogic.src.Core
{
    /// <summary>
    /// Синхронизированное время. Если
    /// по каким то причинам время не синхронизированно, необходимо накатить Tick Enviroment.TickCount напрямую в период
    /// синхронизации. 
    /// </summary>
    public static class SharedTime
    {
        private const int MagicTimeUnworking = 120000;

        private static long _diff = 0;
        private static bool MoreThenZero;
        public static bool Synced = false;
        public static Action UnsyncTimeDetect = () => { };

        static SharedTime()
        {
            MoreThenZero = Environment.TickCount > 0;
        }

        /// <summary>
        /// Возвращает timestamp согласно синхронуному ли времени или нет
        /// </summary>
        /// <param name="synced"></param>
        /// <returns></returns>
        public static long GetTimestamp(bool synced = true)
        {
            if (UnitySharedLogic.UseLocalState)
            {
                synced = false;
            }

            if (synced)
            {
                return GetSyncedTimestamp();
            }

            return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
        }

        public static long GetTicks()
        {
            return Environment.TickCount;
        }


        /// <summary>
        /// Возвращает синхронизированное Timestamp
        /// </summary>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public static long GetSyncedTimestamp()
        {
            if (!(Synced && CheckTicks()))
            {
                UnsyncTimeDetect();
                Debug.LogError(Environment.TickCount);
                throw new Exception("Time unsynced with server");
            }

            return Environment.TickCount - _diff;
        }

        /// <summary>
        /// Проверяет синхронизировано ли время
        /// </summary>
        /// <returns></returns>
        private static bool CheckTicks()
        {
            var ticks = Environment.TickCount;

            if (ticks == 0)
            {
                return false;
            }

            if (MoreThenZero != Environment.TickCount > 0)
            {
                return false;
            }

            var signTicks = ticks;

            if (signTicks < 0)
            {
                //Около минус 2 миллиардов уже не очень хорошо думать, проверку тут лишнюю не делаем
                if (int.MinValue - signTicks > -MagicTimeUnworking)
                {
                    return false;
                }
            }
            else
            {
                if (int.MaxValue - signTicks < MagicTimeUnworking)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Синхронизирует время
        /// </summary>
        /// <param name="data"></param>
        /// <param name="sended"></param>
        public static void SyncTime(byte[] data, long sended)
        {
            if (!NetworkManager.IsLittleEndian)
            {
                Array.Reverse(data);
            }

            var time = BitConverter.ToInt64(data, 0) / TimeSpan.TicksPerMillisecond;

            _diff = sended - time;

            Synced = true;
        }

        public static long FromMSToSec(long time)
        {
            return time / 1000;
        }
    }
}
