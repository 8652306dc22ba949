// Stand-in for the Devdog assets (General, Quest System Pro): src/ imports Devdog.QuestSystemPro without calling it, uses General's CursorIcon (CursorIcon.cs) and UniLinq, Devdog's own copy of LINQ, for a few queries (passed on to System.Linq here).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Devdog.General { }
namespace Devdog.QuestSystemPro { }

namespace Devdog.General.ThirdParty.UniLinq
{
    public static class Enumerable
    {
        public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate) => System.Linq.Enumerable.Where(source, predicate);
        public static List<T> ToList<T>(this IEnumerable<T> source) => System.Linq.Enumerable.ToList(source);
        public static IEnumerable<T> Cast<T>(this IEnumerable source) => System.Linq.Enumerable.Cast<T>(source);
        public static T Last<T>(this IEnumerable<T> source) => System.Linq.Enumerable.Last(source);
        public static T FirstOrDefault<T>(this IEnumerable<T> source) => System.Linq.Enumerable.FirstOrDefault(source);
    }
}
