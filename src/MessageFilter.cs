/*
 * Filters repeated messages by remembering the last three (sender, message id) pairs in two ring
 * buffers written in step, so slot i of each holds the same pair. CanDispatch returns false only
 * when that exact pair is among the three, and stores a new pair otherwise; Stop turns the check
 * off so every message passes. FindIndexs reports through the static find and duplicateIndex
 * fields, which CanDispatch reads right after, so all callers share that state.
 */
using System;

public class MessageFilter
{
	private const int MAX_COUNT = 3; 
    private static bool isRunning = true;

    private class IDList
    {
        public  long[] numbers = new long[ MAX_COUNT ];
        private int _index = 0;

        public void FindIndexs(long id)
        {
            find = false;
            for (int i = 0; i < numbers.Length; i++)
            {
                duplicateIndex[i] = -1;
                if (numbers[i] == id)
                {
                    find = true;
                    duplicateIndex[i] = i;
                }
            }
        }

        public void Set(long id)
        {
            int index = Next();
            numbers[index] = id;
        }

        private int Index
        {
            set 
            { 
                _index = value; 
            }
            get 
            { 
                return _index; 
            }
        }

        /// <summary>
        /// With an index it checks only that slot, returning false when the index is out of range;
        /// without one it scans every slot.
        /// </summary>
        public bool IsDuplicate(long id, int index = -1)
        {
            if (index > -1)
            {
                if (index < numbers.Length)
                {
                    return numbers[index] == id;
                }
            }else{
                for (int i = 0; i < numbers.Length; i ++) 
                {
                    if (numbers[i] == id)
                    {
                        return true; 
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the slot to write, then advances the cursor with wraparound after MAX_COUNT,
        /// giving 0, 1, 2, 0 and so on.
        /// </summary>
        private int Next()
        {
            int index = Index;
            Index++;
            if (MAX_COUNT <= Index)
            {
                Index = 0;
            }
            return index;
        }
    }

    private static IDList msgIds = new IDList();
    private static IDList fromIds = new IDList();
    private static int[] duplicateIndex = new int[]{ -1, -1, -1 };
    private static bool find = false;


    public static void Start()
    {
        isRunning = true;
    }

    public static void Stop()
    {
        isRunning = false;
    }

    /// <summary>
    /// Trace: (from 5, mid 100) goes to slot 0. Then (6, 100) finds mid 100 in slot 0 but sender 5
    /// there, so it passes and goes to slot 1. A later (5, 100) matches slot 0's sender, so it is
    /// rejected and not stored.
    /// </summary>
    public static bool CanDispatch(long from, long mid)
    {
        if (!isRunning) return true;

        bool isDuplicate = false; 

        msgIds.FindIndexs(mid);

        if (!find)
        {
            msgIds.Set(mid);
            fromIds.Set(from);
        }
        else
        {
            for (int i = 0; i < duplicateIndex.Length; i ++)
            {
                isDuplicate = duplicateIndex[i] > -1 && fromIds.IsDuplicate(from, duplicateIndex[i]);
                if (isDuplicate)
                {
                    break;
                }
            }
            if (!isDuplicate)
            {
                msgIds.Set(mid);
                fromIds.Set(from);
            }
        }

        if (isDuplicate) 
        {
			D.error("[MessageFilter] Message is duplicate from is " + from + " mid is " + mid);
        }

        return !isDuplicate;
    }
}
