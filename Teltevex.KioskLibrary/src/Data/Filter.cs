/*
 * Collects values for a named filter, counts how often each distinct value is added, and reports
 * them as sorted items, as groups, or as text. AddValue fills the shared value-to-count
 * dictionary, and every other method reads it without changing it. GetItems() turns the dictionary
 * into FilterItem pairs sorted by the filter's type. GetItems(Int32) builds on that list to form
 * groups: string filters keep the first entries on their own and merge the rest into one group,
 * while numeric filters are split into ranges of a step that GetGap picks. ToString(Int32) formats
 * those groups, and ToString() formats the flat list.
 */
using System;
using System.Collections.Generic;

using System.Text;

namespace Teltevex.KioskLibrary.Data
{
    public class Filter
    {
        FilterTypes MyType;
        String MyName = null;
        /// <summary>
        /// Holds each distinct value with the number of times AddValue saw it. Keys compare with
        /// Equals, so two boxed Int32 5s count as one value.
        /// </summary>
        Dictionary<Object, Int32> MyValues = new Dictionary<Object, int>();
        /// <summary>
        /// Neither GetItems(Int32) nor ToString(Int32) reads this field; each uses the Options
        /// argument passed to it.
        /// </summary>
        Int32 MyOptions = 3;

        public Filter(String NewName, FilterTypes NewType)
        {
            MyName = NewName;
            MyType = NewType;
        }

        public Int32 Options
        {
            get { return MyOptions; }
            set { MyOptions = value; }
        }

        /// <summary>
        /// Adding a value again only raises its count, so Count stays the number of distinct
        /// values. Because Dictionary rejects null keys, a null value throws.
        /// </summary>
        public void AddValue(Object NewValue)
        {
            if (MyValues.ContainsKey(NewValue))
                MyValues[NewValue]++;
            else
                MyValues.Add(NewValue, 1);
        }

        public String Name
        {
            get { return MyName; }
        }

        public FilterTypes Type
        {
            get { return MyType; }
        }

        /// <summary>
        /// Counts distinct values, not the total number of AddValue calls.
        /// </summary>
        public Int32 Count
        {
            get { return MyValues.Count; }
        }

        /// <summary>
        /// Copies every dictionary entry into a FilterItem, then bubble-sorts the list ascending.
        /// The pass repeats until a full sweep makes no swap. Filters of any other type come back
        /// in dictionary order.
        /// </summary>
        public List<FilterItem> GetItems()
        {
            List<FilterItem> Results = new List<FilterItem>();
            foreach (Object iKey in MyValues.Keys)
                Results.Add(new FilterItem(iKey, MyValues[iKey]));

            Boolean Changed = false;
            FilterItem Temporary;

            // Each branch unboxes Value to one exact type, so every value added must be boxed as
            // that type. For example, an Int32 added to a FilterDouble filter throws on the cast.
            if (MyType == FilterTypes.FilterString)
            {
                do
                {
                    Changed = false;
                    for (Int32 i = 0; i < Results.Count - 1; i++)
                    {
                        if (String.Compare((String)Results[i].Value, (String)Results[i + 1].Value) > 0)
                        {
                            Temporary = Results[i];
                            Results[i] = Results[i + 1];
                            Results[i + 1] = Temporary;
                            Changed = true;
                        }
                    }
                }
                while (Changed);
            }
            else if (MyType == FilterTypes.FilterInt32)
            {
                do
                {
                    Changed = false;
                    for (Int32 i = 0; i < Results.Count - 1; i++)
                    {
                        if ((Int32)Results[i].Value > (Int32)Results[i + 1].Value)
                        {
                            Temporary = Results[i];
                            Results[i] = Results[i + 1];
                            Results[i + 1] = Temporary;
                            Changed = true;
                        }
                    }
                }
                while (Changed);
            }
            else if (MyType == FilterTypes.FilterDouble || MyType == FilterTypes.FilterMoney)
            {
                do
                {
                    Changed = false;
                    for (Int32 i = 0; i < Results.Count - 1; i++)
                    {
                        if ((Double)Results[i].Value > (Double)Results[i + 1].Value)
                        {
                            Temporary = Results[i];
                            Results[i] = Results[i + 1];
                            Results[i + 1] = Temporary;
                            Changed = true;
                        }
                    }
                }
                while (Changed);
            }

            return Results;

        }

        /// <summary>
        /// Returns groups of items, and each array is one group shown as one entry. Any filter
        /// other than a string filter is treated as numeric here and cast to Double or Int32.
        /// </summary>
        public List<FilterItem[]> GetItems(Int32 Options)
        {
            List<FilterItem[]> Results = new List<FilterItem[]>();
            List<FilterItem> Items = GetItems();

            if (MyType == FilterTypes.FilterString)
            {
                Boolean Changed = false;
                FilterItem Temporary;

                do
                {
                    Changed = false;
                    for (Int32 i = 0; i < Items.Count - 1; i++)
                    {
                        if (String.Compare((String)Items[i].Value, (String)Items[i + 1].Value) > 0)
                        {
                            Temporary = Items[i];
                            Items[i] = Items[i + 1];
                            Items[i + 1] = Temporary;
                            Changed = true;
                        }
                    }
                }
                while (Changed);

                // The first Options - 1 items each become a group of one. With 5 strings and
                // Options 3, items 0 and 1 stand alone.
                for (Int32 i = 0; i < Options - 1 && i < Items.Count; i++)
                {
                    Results.Add(new FilterItem[] { Items[i] });
                }

                // All remaining items go into one trailing group. With 5 items and Options 3, Left
                // is 5 - 3 + 1 = 3, so items 2, 3 and 4 form it.
                Int32 Left = Items.Count - Options + 1;
                if (Left > 0)
                {
                    FilterItem[] Group = new FilterItem[Left];
                    for (Int32 i = 0; i < Left; i++)
                        Group[i] = Items[i + Options - 1];

                    Results.Add(Group);
                }
            }
            else if (Items.Count <= Options)
            {
                for (Int32 i = 0; i < Items.Count; i++)
                    Results.Add(new FilterItem[] { Items[i] });
            }
            else
            {
                Double Min = 0;
                Double Max = 0;

                if (MyType == FilterTypes.FilterDouble || MyType == FilterTypes.FilterMoney)
                {
                    Min = (Double)Items[0].Value;
                    Max = (Double)Items[Items.Count - 1].Value;
                }
                else
                {
                    Min = (Int32)Items[0].Value;
                    Max = (Int32)Items[Items.Count - 1].Value;
                }

                // Min and Max are the first and last items, because GetItems already sorted them
                // ascending.
                Int32 Gap = GetGap(Min, Max, Options);
                // Ranges run from just above Current up to Current + Gap. If Min sits exactly on a
                // multiple of Gap, Current steps back one Gap so that Min still falls in the first
                // range. For example, with Min 100 and Gap 100, Current becomes 0 and the first
                // range is (0, 100].
                Int32 Current = (Int32)(Gap * Math.Floor(Min / Gap));
                if (Current == Min) Current -= Gap;

                Int32 Total = 0;
                Int32 Count = 0;
                Int32 All = 0;

                // The Int32 path adds a special case: with Gap 1 a range is a single value, so
                // items must equal Current exactly.
                if (MyType == FilterTypes.FilterInt32)
                {
                    while (All < Items.Count)
                    {
                        Total = 0;
                        for (Int32 i = 0; i < Items.Count; i++)
                            if ((Gap == 1 && (Int32)Items[i].Value == Current)
                            || (Gap > 1 && (Int32)Items[i].Value > Current && (Int32)Items[i].Value <= Current + Gap))
                                Total++;

                        // Ranges that hold no item are skipped, so no empty group is ever added.
                        // Each item lies in exactly one range, and All counts placed items so the
                        // loop stops once every item is placed.
                        if (Total > 0)
                        {
                            FilterItem[] Group = new FilterItem[Total];
                            Count = 0;
                            for (Int32 i = 0; i < Items.Count; i++)
                            {
                                if (Gap == 1 && (Int32)Items[i].Value == Current)
                                {
                                    Group[Count] = Items[i];
                                    Count++; All++;
                                }
                                else if (Gap > 1 && (Int32)Items[i].Value > Current && (Int32)Items[i].Value <= Current + Gap)
                                {
                                    Group[Count] = Items[i];
                                    Count++; All++;
                                }
                            }
                            Results.Add(Group);
                        }

                        // Moves to the next range. The loop keeps stepping until the last range
                        // reaches Max.
                        Current += Gap;
                    }
                }
                else
                {
                    while (All < Items.Count)
                    {
                        Total = 0;
                        for (Int32 i = 0; i < Items.Count; i++)
                            if ((Double)Items[i].Value > Current && (Double)Items[i].Value <= Current + Gap)
                                Total++;

                        if (Total > 0)
                        {
                            FilterItem[] Group = new FilterItem[Total];
                            Count = 0;
                            for (Int32 i = 0; i < Items.Count; i++)
                            {
                                if ((Double)Items[i].Value > Current && (Double)Items[i].Value <= Current + Gap)
                                {
                                    Group[Count] = Items[i];
                                    Count++; All++;
                                }
                            }
                            Results.Add(Group);
                        }

                        Current += Gap;
                    }
                }
            }

            return Results;
        }

        /// <summary>
        /// Picks the smallest step in the table that is at least range/Options. With Min 0, Max 430
        /// and Options 5, Needed is 86 and the step is 100. If no step is large enough, the result
        /// is the next multiple of the largest step.
        /// </summary>
        public Int32 GetGap(Double Min, Double Max, Int32 Options)
        {
            // Candidate range widths in ascending order. Gaps[i] - Needed grows along the table,
            // so the first width that is at least Needed is the one chosen.
            Int32[] Gaps = new Int32[] { 1, 2, 5, 10, 20, 25, 50, 100, 200, 250, 500, 1000, 2000, 2500, 5000, 10000, 20000, 25000, 50000, 100000 };

            Double Length = Max - Min;
            // Starts above any real difference, because a width can only be compared once it is at
            // least Needed.
            Double SmallestDifference = 100000;
            Double Difference = 0;
            Double Needed = Length / Options;

            Int32 Largest = Gaps[Gaps.Length - 1];
            // This start value is used only when no table width is large enough. At or above
            // Int32.MaxValue it falls back to 1.
            Int32 Remember = Needed > Largest && Needed < Int32.MaxValue ? (Int32)(Math.Ceiling(Needed / Largest) * Largest) : 1;

            for (Int32 i = 0; i < Gaps.Length; i++)
            {
                if (Gaps[i] >= Needed)
                {
                    Difference = Math.Abs(Gaps[i] - Needed);
                    if (Difference < SmallestDifference)
                    {
                        SmallestDifference = Difference;
                        Remember = Gaps[i];
                    }
                }
            }

            return Remember;
        }

        /// <summary>
        /// Formats the groups from GetItems(Options) as "Name = entry,entry". A single-item group
        /// shows "value (count)". A larger string group shows "Other (total)", and a larger numeric
        /// group shows "start - end (total)".
        /// </summary>
        public String ToString(Int32 Options)
        {
            StringBuilder Response = new StringBuilder();

            Response.Append(MyName + " = ");

            List<FilterItem[]> Items = GetItems(Options);
            if (Items.Count == 0) return Response.ToString();

            FilterItem[] Group;
            Int32 Count = 0;
            Int32 GroupStart = 0;

            Int32 Gap = 0;

            Double Min = 0;
            Double Max = 0;
            // The first value of the first group and the last value of the last group are the
            // overall minimum and maximum. That gives GetGap the same inputs GetItems used, so
            // both choose the same Gap.
            if (MyType == FilterTypes.FilterDouble || MyType == FilterTypes.FilterMoney)
            {
                Min = (Double)Items[0][0].Value;
                Max = (Double)Items[Items.Count - 1][Items[Items.Count - 1].Length - 1].Value;
            }
            else if (MyType == FilterTypes.FilterInt32)
            {
                Min = (Int32)Items[0][0].Value;
                Max = (Int32)Items[Items.Count - 1][Items[Items.Count - 1].Length - 1].Value;
            }

            // String filters also reach this call, with Min and Max left at 0. Their Gap is then 1
            // and is never used.
            Gap = GetGap(Min, Max, Options);

            for (Int32 q = 0; q < Items.Count; q++)
            {
                if (q > 0) Response.Append(",");

                Group = Items[q];

                if (Group.Length == 1)
                {
                    Response.Append(Group[0].Value + " (" + Group[0].Count + ")");
                }
                else
                {
                    Count = 0;
                    for (Int32 p = 0; p < Group.Length; p++)
                    {
                        Count += Group[p].Count;
                    }

                    if (MyType == FilterTypes.FilterString)
                    {
                        Response.Append("Other (" + Count + ")");
                    }
                    else
                    {
                        // Rounds the group's first value down to a multiple of Gap to label the
                        // range. With values 120 and 180 and a Gap of 100, the label is "100 -
                        // 200".
                        if (MyType == FilterTypes.FilterDouble || MyType == FilterTypes.FilterMoney)
                            GroupStart = (Int32)(Gap * Math.Floor((Double)Group[0].Value / Gap));
                        else
                            GroupStart = (Int32)(Gap * Math.Floor((Int32)Group[0].Value / (Double)Gap));

                        Response.Append(GroupStart + " - " + (GroupStart + Gap) + " (" + Count + ")");
                    }
                }

            }

            return Response.ToString();
        }

        /// <summary>
        /// Lists every distinct value in sorted order as "value (count)", with no grouping.
        /// </summary>
        public override string ToString()
        {
            StringBuilder Response = new StringBuilder();

            Response.Append(MyName + " = ");

            List<FilterItem> Items = GetItems();

            for (Int32 q = 0; q < Items.Count; q++)
            {
                if (q > 0) Response.Append(",");

                Response.Append(Items[q].Value + " (" + Items[q].Count + ")");
            }

            return Response.ToString();
        }
    }

    /// <summary>
    /// One distinct filter value paired with the number of times it was added.
    /// </summary>
    public struct FilterItem
    {
        public Object Value;
        public Int32 Count;

        public FilterItem(Object NewValue, Int32 NewCount)
        {
            Value = NewValue;
            Count = NewCount;
        }
    }
}
