/*
 * Swap helpers: a generic one that exchanges two of the caller's variables through ref parameters,
 * and Int32 and Int64 overloads that do the same with three XOR steps (not for one variable passed twice).
 */
using UnityEngine;
using System;

namespace XEngine
{
    public class Utility
    {
        /// <summary>
        /// 对象交换函数。
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="source">Source object</param>
        /// <param name="target">Target object</param>
        /// <remarks>
        /// Swap maybe helpful in some situation. For example, use it to
        /// swap two SharedObject, and you will get advantage both on performance and memory
        /// consuming. 
        /// </remarks>
        public static void Swap<T>(ref T source, ref T target)
        {
            // The temporary keeps the first value so it is not lost when source is overwritten,
            // and for reference types only the references move.
            T temp = source;
            source = target;
            target = temp;
        }

        /// <summary>
        /// 整型交换函数。
        /// </summary>
        public static void Swap(ref Int32 iSource, ref Int32 iTarget)
        {
            // With 5 and 3, 5^3 gives 6, then 6^3 puts 5 in iTarget, then 6^5 puts 3 in iSource.
            iSource = iSource ^ iTarget;
            iTarget = iSource ^ iTarget;
            iSource = iSource ^ iTarget;
        }

        /// <summary>
        /// 长整型交换函数。
        /// </summary>
        public static void Swap(ref Int64 iSource, ref Int64 iTarget)
        {
            iSource = iSource ^ iTarget;
            iTarget = iSource ^ iTarget;
            iSource = iSource ^ iTarget;
        }
    }
}
