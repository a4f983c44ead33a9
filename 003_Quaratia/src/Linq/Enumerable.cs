/*
 * Extension methods that rebuild LINQ-style querying over sequences, lists and dictionaries,
 * taking the project's AxFunc and AxPredicate delegates as well as the framework's Func and
 * Predicate. Filters, projections, Skip/Take, Reverse over a list and Union are iterators: they do
 * nothing until enumerated and re-run their source on every enumeration. Terminal methods such as
 * First, Any, Min, Count, ToList and ToDictionary enumerate immediately. Many methods are composed
 * from others here, for example Last with a predicate goes through Reverse and First, and
 * Intersect, Difference and Distinct hand their work to AxSet. List helpers change the list they
 * are given in place, and the stack methods treat the end of a list as its top.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Quaratia.Linq.Collections;
using Quaratia.MathLib;
using Wintellect.PowerCollections;


namespace Quaratia.Linq {
    /// <summary>
    /// Static so every public method can act as an extension method. Calls from one method to
    /// another inside the class, such as Last calling Reverse and then First, reuse these
    /// implementations.
    /// </summary>
    public static class Enumerable {
        #region Filtering

        //Homemade where
        public static IEnumerable<T> Where<T>(this IEnumerable<T> source, AxFunc<T, bool> predicate) {
            foreach(T item in source) {
                if(predicate(item)) {
                    yield return item;
                }
            }
        }
        /// <summary>
        /// The index counts every source item, not only the matches. For 'a','b','c' with predicate
        /// (x, i) =&gt; i != 1, the indexes are 0, 1, 2 and the result is 'a','c'.
        /// </summary>
        public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, int, bool> predicate) {
            int index = 0;
            foreach(T item in source) {
                if(predicate(item, index)) {
                    yield return item;
                }
                index++;
            }
        }
        public static IEnumerable<T> WhereNot<T>(this IEnumerable<T> source, AxFunc<T, bool> predicate) {
            foreach(T item in source) {
                if(!predicate(item)) {
                    yield return item;
                }
            }
        }
        /// <summary>
        /// The class constraint limits this to reference types, so the check compares against null
        /// references only.
        /// </summary>
        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> source) where T : class {
            foreach(T item in source) {
                if(item is not null) {
                    yield return item;
                }
            }
        }



        //Homemade OfType
        public static IEnumerable<T> OfType<T>(this IEnumerable source) {
            // A null item never matches a type pattern, so nulls are dropped even when T is a
            // reference type.
            foreach(object item in source) {
                if(item is T typedItem) {
                    yield return typedItem;
                }
            }
        }


        //Types
        public static IEnumerable<T> NotOfType<T>(this IEnumerable<T> source, Type type) {
            // Type.IsInstanceOfType returns false for null, so null items are always kept here.
            foreach(T item in source) {
                if(!type.IsInstanceOfType(item)) {
                    yield return item;
                }
            }
        }
        /// <summary>
        /// An item is kept only if it is an instance of none of the given types. With an empty
        /// types array, All is true for every item, so the whole source is returned.
        /// </summary>
        public static IEnumerable<T> NotOfTypes<T>(this IEnumerable<T> source, params Type[] types) {
            return source.Where(item => types.All(type => !type.IsInstanceOfType(item)));
        }
        /// <summary>
        /// Extends any object, so T has to be given explicitly, as in obj.IsNot&lt;string&gt;().
        /// </summary>
        public static bool IsNot<T>(this object obj) {
            return obj is not T;
        }
        
        //Elements 
        public static IEnumerable<T> NotIn<T>(this IEnumerable<T> source, IEnumerable<T> other) {
            // Membership goes through this class's Contains. It uses ICollection<T>.Contains when
            // other is a collection and otherwise rescans other for every source item, so a lazy
            // other is re-enumerated once per item.
            foreach(T item in source) {
                if(!other.Contains(item)) {
                    yield return item;
                }
            }
        }
        public static IEnumerable<T> NotIn<T>(this IEnumerable<T> source, AxSet<T> set) {
            foreach(T item in source) {
                if(!set.Contains(item)) {
                    yield return item;
                }
            }
        }
        /// <summary>
        /// The selector maps each source item to a value of other's type, and that value is what
        /// gets looked up in other. The item itself is yielded, not the selected value.
        /// </summary>
        public static IEnumerable<T> NotIn<T, TOther>(this IEnumerable<T> source, IEnumerable<TOther> other, AxFunc<T, TOther> selector) {
            foreach(T item in source) {
                if(!other.Contains(selector(item))) {
                    yield return item;
                }
            }
        }
        /// <summary>
        /// A params array is an ICollection&lt;T&gt;, so the lookup uses the array's own Contains
        /// and other is not copied again.
        /// </summary>
        public static IEnumerable<T> NotIn<T>(this IEnumerable<T> source, params T[] other) {
            foreach(T item in source) {
                if(!other.Contains(item)) {
                    yield return item;
                }
            }
        }
        /// <summary>
        /// Only the dictionary's keys are checked. Values are ignored.
        /// </summary>
        public static IEnumerable<T> NotIn<T, TVal>(this IEnumerable<T> source, Dictionary<T, TVal> dict) {
            foreach(T item in source) {
                if(!dict.ContainsKey(item)) {
                    yield return item;
                }
            }
        }
        
        
        /// <summary>
        /// This is the positive version of NotIn. It has the same Contains path, so a
        /// non-collection other is rescanned for each source item.
        /// </summary>
        public static IEnumerable<T> In<T>(this IEnumerable<T> source, IEnumerable<T> other) {
            foreach(T item in source) {
                if(other.Contains(item)) {
                    yield return item;
                }
            }
        }
        public static IEnumerable<T> In<T>(this IEnumerable<T> source, AxSet<T> set) {
            foreach(T item in source) {
                if(set.Contains(item)) {
                    yield return item;
                }
            }
        }
        public static IEnumerable<T> In<T, TOther>(this IEnumerable<T> source, AxSet<TOther> set, AxFunc<T, TOther> selector) {
            foreach(T item in source) {
                if(set.Contains(selector(item))) {
                    yield return item;
                }
            }
        }
        /// <summary>
        /// The break after a match means each source item is yielded at most once, even when it
        /// appears in several of the other sequences. With no others at all, nothing is yielded.
        /// </summary>
        public static IEnumerable<T> In<T>(this IEnumerable<T> source, params IEnumerable<T>[] others) {
            foreach(T item in source) {
                foreach(IEnumerable<T> other in others) {
                    if(other.Contains(item)) {
                        yield return item;
                        break;
                    }
                }
            }
        }
        public static IEnumerable<T> In<T, TVal>(this IEnumerable<T> source, Dictionary<T, TVal> dict) {
            foreach(T item in source) {
                if(dict.ContainsKey(item)) {
                    yield return item;
                }
            }
        }


        #endregion

        #region Projection

        //Homemade select
        public static IEnumerable<TRes> Select<T, TRes>(this IEnumerable<T> source, AxFunc<T, TRes> selector) {
            foreach(T item in source) {
                yield return selector(item);
            }
        }

        /// <summary>
        /// The index counts source items from zero and goes up after every yield, so it matches the
        /// item's position in the source.
        /// </summary>
        public static IEnumerable<TRes> Select<T, TRes>(this IEnumerable<T> source, Func<T, int, TRes> selector) {
            int index = 0;
            foreach(T item in source) {
                yield return selector(item, index);
                index++;
            }
        }

        public static IEnumerable<T> SelectFirst<T, T2>(this IEnumerable<AxPair<T, T2>> source) {
            foreach(AxPair<T, T2> item in source) {
                yield return item.First;
            }
        }

        public static IEnumerable<T2> SelectSecond<T, T2>(this IEnumerable<AxPair<T, T2>> source) {
            foreach(AxPair<T, T2> item in source) {
                yield return item.Second;
            }
        }

        /// <summary>
        /// The cast happens only when an item is reached during enumeration, so a bad element
        /// throws InvalidCastException partway through, not when Cast is called.
        /// </summary>
        public static IEnumerable<TResult> Cast<TResult>(this IEnumerable source) {
            foreach(object item in source) {
                yield return (TResult)item;
            }
        }

        public static IEnumerable<string> SelectToString<T>(this IEnumerable<T> source) {
            foreach(T item in source) {
                yield return item.ToString();
            }
        }


        //Homemade SelectMany
        public static IEnumerable<T> SelectMany<T>(this IEnumerable<IEnumerable<T>> source) {
            foreach(IEnumerable<T> outerItem in source) {
                foreach(T item in outerItem) {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// When ignoreNull is true, a null inner sequence is skipped. When it is false, a null
        /// inner sequence reaches the inner foreach, which throws NullReferenceException.
        /// </summary>
        public static IEnumerable<TRes> SelectMany<T, TRes>(this IEnumerable<T> source, AxFunc<T, IEnumerable<TRes>> selector, bool ignoreNull = false) {
            foreach(T item in source) {
                IEnumerable<TRes> selected = selector(item);
                if(ignoreNull && selected is null) {
                    continue;
                }

                foreach(TRes innerItem in selected) {
                    yield return innerItem;
                }
            }
        }



        /// <summary>
        /// Each parent is yielded immediately before its own children, and only one level deep:
        /// children are not expanded again. For parents A and B with children A1, A2 and B1, the
        /// order is A, A1, A2, B, B1.
        /// </summary>
        public static IEnumerable<T> SelectMeAndMany<T>(this IEnumerable<T> source, AxFunc<T, IEnumerable<T>> selector) {
            foreach(T parent in source) {
                yield return parent;
                foreach(T child in selector(parent)) {
                    yield return child;
                }
            }
        }





        /// <summary>
        /// resultSelector gets both the outer item and each of its inner items, so the output is
        /// one result for each outer/inner pair, grouped by outer item.
        /// </summary>
        public static IEnumerable<TRes> SelectMany<T, TCol, TRes>(this IEnumerable<T> source, AxFunc<T, IEnumerable<TCol>>collectionSelector, AxFunc<T, TCol, TRes> resultSelector) {
            foreach(T item in source) {
                foreach(TCol innerItem in collectionSelector(item)) {
                    yield return resultSelector(item, innerItem);
                }
            }
        }





        /// <summary>
        /// No exception handling, so if one Dispose throws, the items after it are not disposed.
        /// </summary>
        public static void DisposeAll<T>(this IEnumerable<T> source) where T : IDisposable {
            foreach(T item in source) {
                item.Dispose();
            }
        }
        #endregion

        #region Ordering



        //Homemade orderby
        public static IOrderedEnumerable<T> OrderBy<T, TKey>(this IEnumerable<T> source, AxFunc<T, TKey> keyExpr) where TKey : IComparable {
            // OrderedEnumerable takes only the element type, so the typed key selector is wrapped
            // in a lambda to match its constructor. Ascending order is passed explicitly.
            return new OrderedEnumerable<T>(source, src => keyExpr(src), Ordering.Ascending);
        }

        public static IOrderedEnumerable<T> OrderByDescending<T, TKey>(this IEnumerable<T> source, AxFunc<T, TKey> keyExpr) where TKey : IComparable {
            return new OrderedEnumerable<T>(source, src => keyExpr(src), Ordering.Descending);
        }
                

        //Homemade GroupBy
        public static IEnumerable<IGrouping<TKey, T>> GroupBy<T, TKey>(this IEnumerable<T> source, AxFunc<T, TKey> keyExpr) {
            // An identity element selector makes each group hold the source items themselves.
            return new GroupedEnumerable<T, TKey, T>(source, keyExpr, item => item);
        }
        public static IEnumerable<IGrouping<TKey, TElement>> GroupBy<T, TKey, TElement>(this IEnumerable<T> source, AxFunc<T, TKey> keyExpr, AxFunc<T, TElement> elemExpr) {
            return new GroupedEnumerable<T, TKey, TElement>(source, keyExpr, elemExpr);
        }

        //Homemade join
        public static IEnumerable<TResult> Join<TOuter, TInner, TKey, TResult>(this IEnumerable<TOuter> outer, IEnumerable<TInner> inner, AxFunc<TOuter, TKey> outerKeySelector, AxFunc<TInner, TKey> innerKeySelector, AxFunc<TOuter, TInner, TResult> resultSelector) {
            return new JoinEnumerable<TOuter, TInner, TKey, TResult>(outer, inner, outerKeySelector, innerKeySelector, resultSelector);
        }
        
        //Homemade GroupJoin
        public static IEnumerable<TResult> GroupJoin<TOuter, TInner, TKey, TResult>(this IEnumerable<TOuter> outer, IEnumerable<TInner> inner, AxFunc<TOuter, TKey> outerKeySelector, AxFunc<TInner, TKey> innerKeySelector, AxFunc<TOuter, IEnumerable<TInner>, TResult> resultSelector) {
            // Both Join and GroupJoin build a JoinEnumerable. GroupJoin differs only in passing a
            // result selector that receives the outer item together with a sequence of matching
            // inner items.
            return new JoinEnumerable<TOuter, TInner, TKey, TResult>(outer, inner, outerKeySelector, innerKeySelector, resultSelector);
        }

        #endregion

        #region Value Taking

        /// <summary>
        /// The non-generic version works over any IEnumerable and returns the first element as
        /// object. It throws on a null source and on an empty sequence.
        /// </summary>
        public static object First(this IEnumerable source) {
            if(source is null) {
                throw new ArgumentNullException(nameof(source));
            }

            foreach(object item in source) {
                return item;
            }

            throw new InvalidOperationException("The source sequence is empty.");
        }

        //Homemade first
        public static T First<T>(this IEnumerable<T> source) {
            if(source is null) {
                throw new ArgumentNullException(nameof(source));
            }

            foreach(T item in source) {
                return item;
            }

            throw new InvalidOperationException("The source sequence is empty.");
        }

        //Homemade first with predicate
        public static T First<T>(this IEnumerable<T> source, AxFunc<T, bool> predicate) {
            // Both arguments are checked before enumeration starts. The message on failure covers
            // both an empty source and a source where nothing matched.
            if(source is null) {
                throw new ArgumentNullException(nameof(source));
            }
            if(predicate is null) {
                throw new ArgumentNullException(nameof(predicate));
            }

            foreach(T item in source) {
                if(predicate(item)) {
                    return item;
                }
            }

            throw new InvalidOperationException("The source sequence is empty or no elements matched the predicate.");
        }

        //Homemade firstordefault
        public static T FirstOrDefault<T>(this IEnumerable<T> source) {
            // A null or default first element cannot be told apart from an empty source, because
            // both return default.
            if(source is null) {
                throw new ArgumentNullException(nameof(source));
            }

            foreach(T item in source) {
                return item;
            }
            return default;
        }

        //Homemade firstordefault with predicate
        public static T FirstOrDefault<T>(this IEnumerable<T> source, AxPredicate<T> predicate) {

            if(source is null)
                throw new ArgumentNullException(nameof(source));
            if(predicate is null)
                throw new ArgumentNullException(nameof(predicate));

            foreach(T item in source) {
                if(predicate(item)) {
                    return item;
                }
            }
            return default;
        }


        /// <summary>
        /// Returns the zero-based position of the first match, or -1 when nothing matches or the
        /// source is empty.
        /// </summary>
        public static int FirstIndex<T>(this IEnumerable<T> source, AxPredicate<T> predicate) {
            if(source is null) {
                throw new ArgumentNullException(nameof(source));
            }
            if(predicate is null) {
                throw new ArgumentNullException(nameof(predicate));
            }


            int index = 0;
            foreach(T item in source) {
                if(predicate(item))
                    return index;
                index++;
            }
            return -1;
        }

        #endregion

        #region Checking Contents


        /// <summary>
        /// Returns true only when the sequence holds exactly one item and that item is a T.
        /// </summary>
        public static bool IsSingle<T>(this IEnumerable source) where T : class {
            return source.SingleOfType<T>(out _);
        }

        /// <summary>
        /// A non-null item that is already stored makes any further item return false. After the
        /// scan, the stored item is tested with an as-cast, so a single item of another type, or an
        /// empty sequence, returns false with obj left null.
        /// </summary>
        public static bool SingleOfType<T>(this IEnumerable objects, out T obj) where T : class {
            obj = default;
            object source = null;
            foreach(object item in objects) {
                if(source is not null)
                    return false;

                source = item;
            }

            return (obj = source as T) is not null;

        }
       



        /// <summary>
        /// The non-generic ICollection check gives an O(1) answer for lists and arrays. Collections
        /// that only implement the generic ICollection&lt;T&gt; go on to the single-step
        /// enumeration.
        /// </summary>
        public static bool Any<T>(this IEnumerable<T> source) {
            if(source is null)
                throw new ArgumentNullException(nameof(source));

            if(source is ICollection collection)
                return collection.Count != 0;
            foreach(T _ in source) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Combines the null check with Any, so a null source returns false here instead of
        /// throwing.
        /// </summary>
        public static bool AnyAndNotNull<T>(this IEnumerable<T> source) {
            return source is not null && source.Any();
        }

        //any with predicate
        public static bool Any<T>(this IEnumerable<T> source, AxFunc<T, bool> predicate) {
            if(source is null) {
                throw new ArgumentNullException(nameof(source));
            }
            if(predicate is null) {
                throw new ArgumentNullException(nameof(predicate));
            }

            foreach(T item in source) {
                if(predicate(item)) {
                    return true;
                }
            }
            return false;
        }

        public static bool Any<T>(this IEnumerable<T> source, Func<T, int, bool> predicate) {
            if(source is null) {
                throw new ArgumentNullException(nameof(source));
            }
            if(predicate is null) {
                throw new ArgumentNullException(nameof(predicate));
            }

            int index = 0;
            foreach(T item in source) {
                if(predicate(item, index)) {
                    return true;
                }
                index++;
            }
            return false;
        }

        /// <summary>
        /// Uses the source item's Equals, so the comparison is sourceItem.Equals(item) and not the
        /// other way round.
        /// </summary>
        public static bool AnyEquals<T>(this IEnumerable<T> source, T item) {
            return source.Any(sourceItem => sourceItem.Equals(item));
        }

        public static bool AnyIn<T>(this IEnumerable<T> source, IEnumerable<T> other) {
            return source.In(other).Any();
        }

        /// <summary>
        /// An empty source returns true. Enumeration stops at the first item the predicate rejects.
        /// </summary>
        public static bool All<T>(this IEnumerable<T> source, AxFunc<T, bool> predicate) {
            if(source is null) {
                throw new ArgumentNullException(nameof(source));
            }
            if(predicate is null) {
                throw new ArgumentNullException(nameof(predicate));
            }

            foreach(T item in source) {
                if(!predicate(item)) {
                    return false;
                }
            }
            return true;
        }


        public static bool All<T>(this IEnumerable<T> source, Func<T, int, bool> predicate) {
            if(source is null) {
                throw new ArgumentNullException(nameof(source));
            }
            if(predicate is null) {
                throw new ArgumentNullException(nameof(predicate));
            }

            int index = 0;
            foreach(T item in source) {
                if(!predicate(item, index)) {
                    return false;
                }
                index++;
            }
            return true;
        }

        /// <summary>
        /// Every later item is compared with the first one using the first item's Equals. An empty
        /// or one-item sequence returns true.
        /// </summary>
        public static bool AllEqual<T>(this IEnumerable<T> source) {
            T first = default;
            bool isFirst = true;
            foreach(T item in source) {
                if(isFirst) {
                    first = item;
                    isFirst = false;
                } else {
                    if(!first.Equals(item))
                        return false;
                }
            }

            return true;
        }


        #endregion

        #region Last

        public static T Last<T>(this IEnumerable<T> source) {
            if(source is null)
                throw new ArgumentNullException(nameof(source));

            //Fast track for list
            if(source is IList<T> list) {
                // An empty list skips the return and falls through to the exception below, the
                // same outcome as an empty non-list sequence.
                int count = list.Count;
                if(count > 0)
                    return list[count - 1];
            } else {
                // Walks to the end, keeping only the latest Current, so a non-list source is read
                // fully once.
                using(IEnumerator<T> enumerator = source.GetEnumerator()) {
                    if(enumerator.MoveNext()) {
                        T current;
                        do {
                            current = enumerator.Current;
                        }
                        while(enumerator.MoveNext());

                        return current;
                    }
                }
            }

            throw new InvalidOperationException("The source sequence is empty.");
        }
        public static T Last<T>(this IEnumerable<T> source, AxFunc<T, bool> predicate) {
            // Reverse buffers a non-list source into a List before First searches it backwards.
            // The result is the last item that matches, and an InvalidOperationException is thrown
            // when none does.
            return source.Reverse().First(predicate);
        }

        /// <summary>
        /// Called in preference to the IEnumerable version when the static type is IList&lt;T&gt;.
        /// It throws the same exception on an empty list.
        /// </summary>
        public static T Last<T>(this IList<T> list) {
            int count = list.Count;
            if(count == 0) {
                throw new InvalidOperationException("The source sequence is empty.");
            }

            return list[count - 1];
        }

        //Homemade lastordefault
        public static T LastOrDefault<T>(this IEnumerable<T> source) {
            if(source is null) {
                throw new ArgumentNullException(nameof(source));
            }
            // Buffers the source through Reverse and returns its first element, or default when
            // the source is empty.
            return source.Reverse().FirstOrDefault();
        }

        /// <summary>
        /// Indexed access avoids the buffering done by the IEnumerable version. An empty list
        /// returns default.
        /// </summary>
        public static T LastOrDefault<T>(this IList<T> list) {
            int count = list.Count;
            return count != 0 ? list[count - 1] : default;
        }

        //Homemade lastordefault with predicate
        public static T LastOrDefault<T>(this IEnumerable<T> source, AxPredicate<T> predicate) {
            if(source is null) {
                throw new ArgumentNullException(nameof(source));
            }
            if(predicate is null) {
                throw new ArgumentNullException(nameof(predicate));
            }
            // Searches backwards, so the last matching item is returned, or default when none
            // matches.
            return source.Reverse().FirstOrDefault(predicate);
        }


        #endregion

        #region Enum Manipulation

        /// <summary>
        /// Unlike a set union, this concatenates: duplicates are kept and order is front then end.
        /// A null front or end is treated as empty.
        /// </summary>
        public static IEnumerable<T> Union<T>(this IEnumerable<T> front, IEnumerable<T> end) {

            if(front is not null) {
                foreach(T item in front) {
                    yield return item;
                }
            }
            if(end is not null) {
                foreach(T item in end) {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// front is enumerated without a null check. The end sequences are flattened in order
        /// through SelectMany.
        /// </summary>
        public static IEnumerable<T> Union<T>(this IEnumerable<T> front, params IEnumerable<T>[] end) {
            foreach(T item in front) {
                yield return item;
            }
            foreach(T item in end.SelectMany()) {
                yield return item;
            }
        }

        public static IEnumerable<T> Union<T>(this IEnumerable<T> front, params T[] end) {
            // The cast to IEnumerable<T> makes the call bind to the two-sequence overload above
            // instead of back to this params overload.
            return front.Union(end as IEnumerable<T>);
        }


        /// <summary>
        /// Prepends the given items. For end 3,4 and front 1,2, the result is 1,2,3,4.
        /// </summary>
        public static IEnumerable<T> UnionInFront<T>(this IEnumerable<T> end, params T[] front) {
            return front.Union(end);
        }





        public static IEnumerable<T> Intersect<T>(this IEnumerable<T> first, IEnumerable<T> second) {
            // first is loaded into an AxSet, and that set's Intersection with second is the
            // result.
            return new AxSet<T>(first).Intersection(second);
        }

        /// <summary>
        /// Same shape as Intersect: first is loaded into an AxSet, and the set's Difference with
        /// second is returned.
        /// </summary>
        public static IEnumerable<T> Difference<T>(this IEnumerable<T> first, IEnumerable<T> second) {
            return new AxSet<T>(first).Difference(second);
        }




        /// <summary>
        /// Compares element by element with the source element's Equals, after a count check, so
        /// order matters.
        /// </summary>
        public static bool ItemsEquals<T>(this IList<T> sourceList, IList<T> otherList) {
            if(sourceList.Count != otherList.Count) {
                return false;
            }

            for(int i = 0; i < sourceList.Count; i++) {
                if(!sourceList[i].Equals(otherList[i])) {
                    return false;
                }
            }

            return true;
        }

        //check if two collections hold the same things
        public static bool IsEquivalentTo<T>(this IEnumerable<T> first, IEnumerable<T> second, bool respectOrder = false) {
            // Both sides are copied to lists, so each sequence is enumerated only once, and
            // removing from secondList leaves the caller's data untouched.
            List<T> firstList = first.ToList();
            List<T> secondList = second.ToList();

            // An ordered comparison can go straight to ItemsEquals. Otherwise the comparison
            // treats the lists as multisets.
            if(respectOrder) {
                return firstList.ItemsEquals(secondList);
            }

            //If the are different sizes, they cant be entirely equivalent
            int firstListCount = firstList.Count();
            if(firstListCount != secondList.Count) {
                return false;
            }

            //Take each item of list 1 out of list 2 once, so repeated items must be repeated as often in both.
            foreach(T item in firstList) {
                // For 1,1,2 against 1,2,2: the counts match, the first 1 removes a 1 to leave 2,2,
                // then the second 1 finds nothing to remove, so the result is false.
                if(!secondList.Remove(item)) {
                    return false;
                }
            }
            return true;
        }



        #endregion

        #region List Creation

        //Homemade tolist
        public static List<T> ToList<T>(this IEnumerable<T> source) {
            return new List<T>(source);
        }

        public static List<T> ToListOrEmpty<T>(this IEnumerable<T> source) {
            // A null source gives a new empty list instead of throwing.
            return source?.ToList() ?? new();
        }

        public static List<T> ToListSorted<T>(this IEnumerable<T> source) {
            List<T> temp = source.ToList();
            // The no-argument List.Sort uses the default comparer and throws if T has no ordering.
            temp.Sort();
            return temp;
        }

        public static List<T> ToListSorted<T>(this IEnumerable<T> source, AxFunc<T, T, int> sortFunc) {
            List<T> temp = source.ToList();
            // The AxFunc comparison is wrapped in a lambda so it fits List.Sort's Comparison<T>
            // delegate.
            temp.Sort((x, y) => sortFunc(x, y));
            return temp;
        }

        public static void StableSort<T>(this IList<T> source) {
            // Wintellect PowerCollections' stable sort keeps equal elements in their original
            // relative order, which List.Sort does not guarantee.
            Algorithms.StableSortInPlace(source, Comparer<T>.Default);
        }
        public static void StableSort<T>(this IList<T> source, IComparer<T> comparer) {
            Algorithms.StableSortInPlace(source, comparer);
        }


        public static Dictionary<TKey, TValue> ToDictSortedByValue<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> source)
                                                                                       where TValue : IComparable {
            // Pairs are inserted in ascending value order. Because ignoreDup is false, a repeated
            // key throws.
            return source.OrderBy(x => x.Value).ToDictionary(false);
        }




        #endregion

        #region In-Place Manipulation



        public static void RemoveReference<T>(this List<T> items, T item) where T : class {
            // Finds the item by reference and not by Equals, so only that exact object is removed,
            // and only its first position.
            int itemRef = items.IndexOfReference(item);
            if(itemRef != -1)
                items.RemoveAt(itemRef);
        }

        public static int RemoveItems<T>(this List<T> list, params T[] items) {
            // Counts the items for which List.Remove returned true. Each such call removes one
            // matching occurrence, so the return value is the number of items actually taken out.
            return items.Count(list.Remove);
        }

        public static int RemoveItems<T>(this List<T> list, IEnumerable<T> items) {
            return items.Count(list.Remove);
        }

        public static void RemoveAtIndexes<T>(this List<T> list, IEnumerable<int> indexes) {
            // The indexes are sorted ascending and then walked from the largest down, so each
            // removal leaves the lower indexes still pointing at the same items. For a,b,c,d with
            // indexes 1 and 3, removing 3 and then 1 leaves a,c.
            foreach(int index in indexes.ToListSorted().ReverseEnumerable()) {
                list.RemoveAt(index);
            }
        }

        /// <summary>
        /// An empty list is left unchanged instead of throwing.
        /// </summary>
        public static void RemoveLast<T>(this List<T> list) {
            if(list.Any()) {
                list.RemoveAt(list.Count - 1);
            }
        }

        public static ICollection<T> RemoveWhere<T>(this List<T> list, Predicate<T> func) {
            // Delegates to PowerCollections, which removes the matching items from the list in
            // place and returns the removed ones.
            return Algorithms.RemoveWhere(list, func);
        }

        /// <summary>
        /// Items are compared against the ones already kept, using the caller's predicate. Of each
        /// group the predicate treats as equal, the first one it sees stays and the rest are
        /// removed. Each check scans every kept item.
        /// </summary>
        public static void RemoveDuplicates<T>(this List<T> list, AxPredicate<T, T> predicate) {
            List<T> seenItems = new();
            list.RemoveWhere(item => {
            bool alreadyExists = seenItems.Any(seenItem => predicate(item, seenItem));
            if(alreadyExists) {
                return true;
            }

            seenItems.Add(item);
            return false;
            });
        }

        //Homemade replace
        public static void Replace<T>(this List<T> list, T item, T newItem) {
            // Only the first occurrence, found with IndexOf, is replaced. A missing item leaves
            // the list unchanged.
            if(list.Contains(item)) {
                list[list.IndexOf(item)] = newItem;
            }
        }



        public static void Swap<T>(this List<T> source, int index1, int index2) {
            // The temporary holds the first value so that overwriting index1 does not lose it.
            T val = source[index1];
            source[index1] = source[index2];
            source[index2] = val;
        }

        /// <summary>
        /// Wraps a single value in a new one-element list, even when the value is null.
        /// </summary>
        public static List<T> ToEnumList<T>(this T obj) {
            return new List<T> { obj };
        }
        
        public static List<T> ToEnumListOrEmpty<T>(this T obj) {
            // A null value gives an empty list instead of a list holding null.
            return obj is not null ? new() {obj} : new();
        }

        public static AxSet<T> ToEnumSet<T>(this T obj) {
            return new AxSet<T> { obj };
        }

        public static T[] ToEnumArray<T>(this T obj) {
            return new[] { obj };
        }








        #endregion

        #region Stack
        /// <summary>
        /// Together with Pop and Peek, this treats the end of the list as the top of a stack, so
        /// both pushing and popping work at the last index.
        /// </summary>
        public static void Push<T>(this IList<T> list, T val) {
            list.Add(val);
        }

        public static T Pop<T>(this IList<T> list) {
            // No empty check: on an empty list the index is -1, and the indexer rejects it.
            int lastIndex = list.Count - 1;
            T val = list[lastIndex];
            list.RemoveAt(lastIndex);
            return val;
        }

        public static T Peek<T>(this IList<T> list) {
            // Returns default on an empty list instead of throwing, unlike Pop.
            return list.LastOrDefault();
        }
        #endregion


        #region Sets

        public static AxSet<T> ToSet<T>(this IEnumerable<T> source) {
            return new AxSet<T>(source);
        }
        #endregion


        #region Advanced Manipulation
        //Homemade distinct
        public static IEnumerable<T> Distinct<T>(this IEnumerable<T> source) {
            // The AxSet itself is returned as the sequence, so the caller gets the set object and
            // not a lazy iterator.
            return new AxSet<T>(source);
        }

        //Homemade distinct with selector
        public static IEnumerable<T> Distinct<T, TRes>(this IEnumerable<T> source, AxFunc<T, TRes> selector) {
            // Groups by the selected value and keeps the first element of each group, so the
            // result has one item per key.
            return source.GroupBy(selector).Select(group => group.First());
        }



        public static T[] ToArray<T>(this IEnumerable<T> source) {
            // The source is copied into a List first, and then that list is copied into the array.
            return (new List<T>(source)).ToArray();
        }
        #endregion

        #region Skip, take, and loops
        //Homemade skip      
        public static IEnumerable<T> Skip<T>(this IEnumerable<T> source, int count = 1) {
            // A count of zero or less yields every item, because skipped >= count is already true
            // for the first item.
            int skipped = 0;
            foreach(T item in source) {
                if(skipped >= count) {
                    yield return item;
                } else {
                    skipped++;
                }
            }
        }

        //Homemade take
        public static IEnumerable<T> Take<T>(this IEnumerable<T> source, long count) {

            // The count is checked before each yield, so once the quota is met, the next item is
            // read from the source and then dropped. A count of zero still reads the first item
            // before stopping.
            int taken = 0;
            foreach(T item in source) {
                if(taken >= count) {
                    break; // Stop enumerating after we've enumerated our quota
                }

                yield return item;
                taken++;
            }
        }


        //Homemade skipwhile
        public static IEnumerable<T> SkipWhile<T>(this IEnumerable<T> source, AxFunc<T, bool> predicate) {
            // After the first item the predicate rejects, skipping stays false and the &&
            // short-circuits, so the predicate is no longer called and every later item is
            // yielded.
            bool skipping = true;
            foreach(T item in source) {
                if(skipping && !predicate(item)) {
                    skipping = false;
                }

                if(!skipping) {
                    yield return item;
                }
            }
        }

        //Homemade takewhile
        public static IEnumerable<T> TakeWhile<T>(this IEnumerable<T> source, AxFunc<T, bool> predicate) {
            foreach(T item in source) {
                if(!predicate(item))
                    break;

                yield return item;
            }
        }

        /// <summary>
        /// Unlike TakeWhile, the first rejected item is also yielded before stopping. For 1,2,3,4
        /// with x &lt; 3, the result is 1,2,3.
        /// </summary>
        public static IEnumerable<T> TakeWhileAndFirst<T>(this IEnumerable<T> source, AxFunc<T, bool> predicate) {
            foreach(T item in source) {
                yield return item;
                if(!predicate(item))
                    break;
            }
        }

        //Homemade aggregate
        public static string AggregateString<T>(this IEnumerable<T> source, AxFunc<T, string> func) {
            return source.AggregateString("", func);
        }
        public static string AggregateString<T>(this IEnumerable<T> source, string init, AxFunc<T, string> func) {
            // init becomes the start of the string, and each item's text is appended after it with
            // no separator.
            StringBuilder result = new(init);
            foreach(T item in source) {
                result.Append(func(item));
            }
            return result.ToString();
        }

        public static TResult Aggregate<T, TResult>(this IEnumerable<T> source, AxFunc<TResult, T, TResult> func) {
            // The seed is default(TResult), for example 0 or null, and not the first element.
            return source.Aggregate(default, func);
        }
        public static TResult Aggregate<T, TResult>(this IEnumerable<T> source, TResult seed, AxFunc<TResult, T, TResult> func) {
            TResult result = seed;
            foreach(T item in source) {
                result = func(result, item);
            }
            return result;
        }

        //Homemade sum
        public static int Sum(this IEnumerable<int> source) {
            // Sums with an int accumulator, and an empty source gives 0. The long and double
            // versions below work the same way.
            int sum = 0;
            foreach(int item in source) {
                sum += item;
            }
            return sum;
        }

        public static long Sum(this IEnumerable<long> source) {
            long sum = 0;
            foreach(long item in source) {
                sum += item;
            }
            return sum;
        }

        public static double Sum(this IEnumerable<double> source) {
            double sum = 0;
            foreach(double item in source) {
                sum += item;
            }
            return sum;
        }

        public static double Sum<T>(this IEnumerable<T> source, AxFunc<T, double> transformer) {
            // Projects each item through the transformer and then uses the double Sum. The int and
            // long versions pick the matching Sum.
            return source.Select(val => transformer.Invoke(val)).Sum();
        }
        public static int Sum<T>(this IEnumerable<T> source, AxFunc<T, int> transformer) {
            return source.Select(val => transformer.Invoke(val)).Sum();
        }
        public static long Sum<T>(this IEnumerable<T> source, AxFunc<T, long> transformer) {
            return source.Select(val => transformer.Invoke(val)).Sum();
        }


        //Homemade average
        public static double Average(this IEnumerable<double> source) {
            if(source is null)
                throw new ArgumentNullException(nameof(source));

            double sum = 0;
            long count = 0;
            foreach(double item in source) {
                sum += item;
                // Counting in a checked block makes an overflowing element count throw
                // OverflowException instead of wrapping.
                count = checked(count + 1);
            }

            if(count > 0) {
                return sum / count;
            }
            throw new InvalidOperationException("source contains no elements.");
        }
        #endregion

        #region Min and Max

        //Homemade min
        public static double Min(this IEnumerable<double> source) {
            // The source is buffered into a list so it can be checked for emptiness and then
            // walked without enumerating it twice.
            List<double> list = source.ToList();

            if(list.IsEmpty()) {
                throw new InvalidOperationException("source contains no elements.");
            }

            double min = list.First();
            // The first element starts the running minimum and the rest are compared against it.
            // With a strict <, the earliest of equal values is kept.
            foreach(double item in list.Skip(1)) {
                if(item < min) {
                    min = item;
                }
            }

            return min;
        }

        public static int Min(this IEnumerable<int> source) {
            List<int> list = source.ToList();

            if(list.IsEmpty()) {
                throw new InvalidOperationException("source contains no elements.");
            }

            int min = list.First();
            foreach(int item in list.Skip(1)) {
                if(item < min) {
                    min = item;
                }
            }

            return min;
        }

        public static long Min(this IEnumerable<long> source) {
            List<long> list = source.ToList();

            if(list.IsEmpty()) {
                throw new InvalidOperationException("source contains no elements.");
            }

            long min = list.First();
            foreach(long item in list.Skip(1)) {
                if(item < min) {
                    min = item;
                }
            }

            return min;
        }

        /// <summary>
        /// Uses IComparable&lt;T&gt;.CompareTo, so it works for any type with a natural order. An
        /// empty source throws.
        /// </summary>
        public static T Min<T>(this IEnumerable<T> source) where T : IComparable<T> {
            List<T> list = source.ToList();

            if(list.IsEmpty()) {
                throw new InvalidOperationException("source contains no elements.");
            }

            T min = list.First();
            foreach(T item in list.Skip(1)) {
                if(item.CompareTo(min) < 0) {
                    min = item;
                }
            }

            return min;
        }

        public static TResult Min<T, TResult>(this IEnumerable<T> source, AxFunc<T, TResult> selector)
                  where TResult : IComparable<TResult> {
            return source.Select(selector).Min();
        }

        public static T MinimumItem<T, TVal>(this IEnumerable<T> source, Func<T, TVal> selector)
                                             where TVal : IComparable<TVal> {
            // Returns the item with the smallest selected value, not the value itself. Each item's
            // key is computed once, and ties keep the earliest item.
            List<T> list = source.ToList();

            if(list.IsEmpty()) {
                throw new InvalidOperationException("source contains no elements.");
            }

            T result = list.First();
            TVal resultVal = selector(result);
            foreach(T item in list.Skip(1)) {
                TVal itemVal = selector(item);
                if(itemVal.CompareTo(resultVal) < 0) {
                    (resultVal, result) = (itemVal, item);
                }
            }

            return result;
        }



        //Homemade Max
        public static double Max(this IEnumerable<double> source) {
            List<double> list = source.ToList();

            if(list.IsEmpty()) {
                throw new InvalidOperationException("source contains no elements.");
            }

            // Mirrors Min: it starts from the first element, and a strict > keeps the earliest of
            // equal maxima.
            double max = list.First();
            foreach(double item in list.Skip(1)) {
                if(item > max) {
                    max = item;
                }
            }

            return max;
        }

        public static int Max(this IEnumerable<int> source) {
            List<int> list = source.ToList();

            if(list.IsEmpty()) {
                throw new InvalidOperationException("source contains no elements.");
            }

            int max = list.First();
            foreach(int item in list.Skip(1)) {
                if(item > max) {
                    max = item;
                }
            }

            return max;
        }

        public static long Max(this IEnumerable<long> source) {
            List<long> list = source.ToList();

            if(list.IsEmpty()) {
                throw new InvalidOperationException("source contains no elements.");
            }

            long max = list.First();
            foreach(long item in list.Skip(1)) {
                if(item > max) {
                    max = item;
                }
            }

            return max;
        }

        public static T Max<T>(this IEnumerable<T> source) where T : IComparable<T> {
            List<T> list = source.ToList();

            if(list.IsEmpty()) {
                throw new InvalidOperationException("source contains no elements.");
            }

            T max = list.First();
            foreach(T item in list.Skip(1)) {
                if(item.CompareTo(max) > 0) {
                    max = item;
                }
            }

            return max;
        }

        public static TResult Max<T, TResult>(this IEnumerable<T> source, AxFunc<T, TResult> selector)
                  where TResult : IComparable<TResult> {
            return source.Select(selector).Max();
        }

        public static TResult Max<T, TResult>(this IEnumerable<T> source, AxFunc<T, TResult> selector, TResult defaultVal)
                  where TResult : IComparable<TResult> {
            // An empty source returns defaultVal instead of throwing. Otherwise defaultVal acts as
            // a floor: if the maximum selected value is 3 and defaultVal is 5, the result is 5.
            List<T> sourceList = source.ToList();
            if(sourceList.IsEmpty()) {
                return defaultVal;
            }
            TResult result = sourceList.Max(selector);
            return defaultVal.CompareTo(result) > 0 ? defaultVal : result;
        }



        /// <summary>
        /// Works in a single pass without buffering, and calls the selector once per item. The
        /// first flag tells an empty source apart from a default-valued first item, and a strict
        /// &gt; keeps the earliest of equal maxima.
        /// </summary>
        public static T FindMax<T, TSel>(this IEnumerable<T> source, AxFunc<T, TSel> selector) where TSel : IComparable<TSel> {
            bool first = true;
            T resultObj = default;
            TSel result = default;
            foreach(T item in source) {
                TSel selected = selector(item);
                if(first) {
                    first = false;
                    resultObj = item;
                    result = selected;
                    continue;
                }

                if(selected.CompareTo(result) > 0) {
                    resultObj = item;
                    result = selected;
                }
            }

            if(first) {
                throw new InvalidOperationException("source contains no elements.");
            }


            return resultObj;
        }


        #endregion

        #region Other useful things I guess

        public static bool Contains<T>(this IEnumerable<T> source, T item) {
            // A generic collection answers with its own Contains, which may use hashing or its own
            // comparer. Other sequences are scanned with each element's Equals.
            if(source is ICollection<T> list) {
                return list.Contains(item);
            }
            foreach(T sourceItem in source) {
                if(sourceItem.Equals(item)) {
                    return true;
                }
            }
            return false;
        }

        public static bool ContainsAny<T>(this IEnumerable<T> source, IEnumerable<T> items) {
            // Built from Intersect and Any, so the check goes through an AxSet built from source.
            return source.Intersect(items).Any();
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action) {
            foreach(T item in source) {
                action.Invoke(item);
            }
        }

        public static T GetItemAt<T>(this IEnumerable<T> source, int index) {
            // An index past the end throws from First. A zero or negative index returns the first
            // item, because Skip then skips nothing.
            return source.Skip(index).First();
        }

        public static T ItemAtOrDefault<T>(this List<T> source, int index) {
            // Out-of-range indexes, including negative ones, return default instead of throwing.
            return index >= 0 && index < source.Count ? source[index] : default;
        }


        public static int IndexOf<T>(this IEnumerable<T> source, T item) {
            int index = 0;
            foreach(T sourceItem in source) {
                // The comparison calls the searched item's Equals on each element and returns the
                // first matching position, or -1.
                if(item.Equals(sourceItem)) {
                    return index;
                }
                index++;
            }
            return -1;
        }

        public static int IndexOfReference<T>(this IEnumerable<T> source, T item) {
            int index = 0;
            foreach(T sourceItem in source) {
                // Casting both sides to object forces a reference comparison. For value types,
                // each cast boxes a separate copy, so those comparisons never match.
                if((object)sourceItem == (object)item) {
                    return index;
                }
                index++;
            }
            return -1;
        }


        public static IEnumerable<T> ReverseEnumerable<T>(this IEnumerable<T> source) {
            // A non-list source is copied into a List at call time. A list is used as it is, so
            // its contents are read later, when the result is enumerated.
            IList<T> collection = source as IList<T> ?? new List<T>(source);
            return collection.ReverseEnumerable();
        }

        public static IEnumerable<T> ReverseEnumerable<T>(this IList<T> source) {
            // Reads by index from the end each time the result is enumerated, so changes to the
            // list before enumeration show up in the output.
            for(int i = source.Count - 1; i >= 0; i--) {
                yield return source[i];
            }
        }

        public static IEnumerable<T> ReverseEnumerable<T>(this T[] source) {
            for(int i = source.Length - 1; i >= 0; i--) {
                yield return source[i];
            }
        }

        public static IEnumerable<T> Reverse<T>(this IEnumerable<T> source) {
            // Delegates to ReverseEnumerable. Last and LastOrDefault rely on this to search
            // backwards.
            return source.ReverseEnumerable();
        }




        //Dict

        public static Dictionary<T, TValue> ToDictionarySelectValues<T, TValue>(this IEnumerable<T> source,
                                                                                AxFunc<T, TValue> valueSelector) {
            // Each item becomes its own key, so repeated items make the underlying Dictionary.Add
            // throw.
            return source.ToDictionary(x => x, valueSelector);
        }
        public static Dictionary<TKey, T> ToDictionarySelectKeys<T, TKey>(this IEnumerable<T> source,
                                                                                AxFunc<T, TKey> keySelector) {
            // Each item becomes its own value under the selected key, and two items with the same
            // key throw.
            return source.ToDictionary(keySelector, x => x);
        }

        //Homemade ToDictionary
        public static Dictionary<TKey, TValue> ToDictionary<T, TKey, TValue>(this IEnumerable<T> source,
                                                                             AxFunc<T, TKey> keySelector,
                                                                             AxFunc<T, TValue> valueSelector) {
            var result = new Dictionary<TKey, TValue>();
            foreach(T item in source) {
                // Dictionary.Add throws ArgumentException on a repeated key, so duplicates are not
                // silently merged here.
                result.Add(keySelector(item), valueSelector(item));
            }
            return result;
        }

        public static Dictionary<TKey, TVal> ToDictionary<T, TKey, TVal>(this IEnumerable<T> source,
                                                                         AxFunc<T, KeyValuePair<TKey, TVal>> selector,
                                                                         bool ignoreDup = false) {
            // Each item is projected to a pair, and the pairs go to the pair-based ToDictionary,
            // which handles ignoreDup.
            return source.Select(val => selector(val)).ToDictionary(ignoreDup);
        }

        public static Dictionary<TKey, TVal> ToDictionary<T, TKey, TVal>(this IEnumerable<T> source,
                                                                         AxFunc<T, ValueTuple<TKey, TVal>> selector,
                                                                         bool ignoreDup = false) {
            return source.Select(val => selector(val)).ToDictionary(ignoreDup);
        }

        //Homemaded todictionary with a source of kvps
        public static Dictionary<TKey, TVal> ToDictionary<TKey, TVal>(
                                this IEnumerable<KeyValuePair<TKey, TVal>> source, bool ignoreDup = false) {
            Dictionary<TKey, TVal> result = new();
            foreach(KeyValuePair<TKey, TVal> item in source) {
                // With ignoreDup, the indexer overwrites, so the last value for a repeated key
                // wins. Without it, Add throws on the repeat.
                if(ignoreDup)
                    result[item.Key] = item.Value;
                else
                    result.Add(item.Key, item.Value);
            }
            return result;
        }
        public static Dictionary<TKey, TVal> ToDictionary<TKey, TVal>(
                                this IEnumerable<ValueTuple<TKey, TVal>> source, bool ignoreDup = false) {
            // Same rule as the KeyValuePair version, with Item1 as the key and Item2 as the value.
            Dictionary<TKey, TVal> result = new();
            foreach(var item in source) {
                if(ignoreDup)
                    result[item.Item1] = item.Item2;
                else
                    result.Add(item.Item1, item.Item2);
            }
            return result;
        }


        public static void Rehash<TKey, TVal>(this Dictionary<TKey, TVal> source) {
            // The pairs are snapshotted before Clear empties the dictionary. Re-inserting each one
            // places the key again using its current hash code, and if two keys now compare equal,
            // the later pair wins.
            List<KeyValuePair<TKey, TVal>> sourceKVPs = source.ToList();
            source.Clear();
            foreach(KeyValuePair<TKey, TVal> kvp in sourceKVPs) {
                source[kvp.Key] = kvp.Value;
            }
        }

        public static void AddRange<TKey, TVal>(this Dictionary<TKey, TVal> dict, IEnumerable<KeyValuePair<TKey, TVal>> items) {
            foreach(KeyValuePair<TKey, TVal> item in items) {
                // Uses Add, so a key already present in dict, or repeated in items, throws.
                dict.Add(item.Key, item.Value);
            }
        }

        public static void AddDict<TKey, TVal>(this Dictionary<TKey, TVal> dict, IDictionary<TKey, TVal> otherDict) {
            // Overwrites existing keys with otherDict's values, and a null otherDict is ignored.
            if(otherDict is not null) {
                foreach(KeyValuePair<TKey, TVal> kvp in otherDict) {
                    dict[kvp.Key] = kvp.Value;
                }
            }
        }

        public static void RemoveRange<TKey, TValue>(this Dictionary<TKey, TValue> dict, IEnumerable<TKey> keys) {
            foreach(TKey key in keys) {
                // Keys that are not present are skipped, since Dictionary.Remove just returns
                // false for them.
                dict.Remove(key);
            }
        }

        public static TValue ValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue defaultValue = default) {
            return dict.TryGetValue(key, out TValue result) ? result : defaultValue;
        }

        /// <summary>
        /// Lets a KeyValuePair be taken apart as var (key, value) = pair, including in foreach
        /// loops.
        /// </summary>
        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value) {
            key = pair.Key;
            value = pair.Value;
        }



        public static bool IsEquivalentTo<T, T2>(this IDictionary<T, T2> first, IDictionary<T, T2> second) where T2 : IEquivalence {
            // The counts must match, and each value must be IsEquivalentTo the value under the
            // same key in second. A key missing from second passes default(T2) to IsEquivalentTo.
            return first.Count == second.Count &&
                   first.All(pair => pair.Value.IsEquivalentTo(second.ValueOrDefault(pair.Key)));
        }

        public static IEnumerable<TVal> ValuesFromKeys<TKey, TVal>(this IDictionary<TKey, TVal> source, IEnumerable<TKey> other) {
            // The output follows the order of other, and keys absent from source are skipped.
            foreach(TKey item in other) {
                if(source.ContainsKey(item)) {
                    yield return source[item];
                }
            }
        }

        public static IEnumerable<TKey> KeysFromValues<TKey, TVal>(this TwoWayDictionary<TKey, TVal> source, IEnumerable<TVal> other) {
            foreach(TVal item in other) {
                if(source.ContainsValue(item)) {
                    // Uses TwoWayDictionary's own value lookup, so this relies on that type's
                    // ContainsValue and GetKeyFromValue instead of scanning.
                    yield return source.GetKeyFromValue(item);
                }
            }
        }
        public static TKey KeyFromValue<TKey, TVal>(this IDictionary<TKey, TVal> source, TVal val) {
            // A linear scan that returns the key of the first pair, in enumeration order, whose
            // value equals val. It returns default when none does.
            foreach(KeyValuePair<TKey, TVal> kvp in source) {
                if(val.Equals(kvp.Value))
                    return kvp.Key;
            }
            return default;


        }
        //Good Lord, this is so inefficient compared to a proper dictionary remove.
        public static void Remove<TKey, TVal>(this IDictionary<TKey, TVal> dict, AxFunc<TKey, bool> predicate) {
            // The keys are copied to a list first, because removing from the dictionary while
            // enumerating its live Keys collection would break that enumeration.
            foreach(TKey key in dict.Keys.ToList()) {
                if(predicate(key)) {
                    dict.Remove(key);
                }
            }
        }


        public static IEnumerable<TKey> Keys<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> keyValuePairs) {
            foreach(KeyValuePair<TKey, TValue> item in keyValuePairs) {
                yield return item.Key;
            }
        }

        public static IEnumerable<TValue> Values<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> keyValuePairs) {
            foreach(KeyValuePair<TKey, TValue> item in keyValuePairs) {
                yield return item.Value;
            }
        }




        //Homemade count
        public static int Count<T>(this IEnumerable<T> source, Predicate<T> predicate) {
            // Counts every item the predicate accepts. RemoveItems relies on this overload by
            // passing List.Remove as the predicate.
            int count = 0;
            foreach(T item in source) {
                if(predicate(item)) {
                    count++;
                }
            }
            return count;
        }


        #endregion

        #region Counting

        public static int CountToMax<T>(this IEnumerable<T> source, Predicate<T> predicate, int max) {
            int count = 0;
            // The Predicate is wrapped in a lambda to fit Where. Enumeration stops as soon as max
            // matches are counted, so items after that are not read.
            foreach(T item in source.Where(item => predicate(item))) {
                count++;
                if(count >= max) {
                    return count;
                }
            }
            return count;
        }

        public static int Count(this IEnumerable source) {
            // A non-generic ICollection answers directly. Anything else is counted by full
            // enumeration.
            if(source is ICollection collection)
                return collection.Count;
            int count = 0;
            foreach(object _ in source)
                count++;
            return count;
        }

        public static int CountToMax(this IEnumerable source, int max) {
            // A collection returns its full count and is not capped at max: a five-element list
            // with max 2 returns 5. Only enumerated sources stop early.
            if(source is ICollection collection) {
                return collection.Count;
            }
            int count = 0;
            foreach(object _ in source) {
                count++;
                if(count >= max) {
                    return count;
                }
            }
            return count;
        }

        public static bool IsValidIndex(this IEnumerable source, int index) {
            // Checks the index against 0 and the last index, Count minus 1, using IsBetween's
            // bounds.
            return index.IsBetween(0, source.LastIndex());
        }
        public static int LastIndex(this IEnumerable source) {
            // An empty sequence gives -1.
            return source.Count() - 1;
        }

        public static int LastIndex<T>(this IEnumerable<T> source, AxPredicate<T> predicate) {
            if(source is null) {
                throw new ArgumentNullException(nameof(source));
            }
            if(predicate is null) {
                throw new ArgumentNullException(nameof(predicate));
            }

            // Counts the source and then walks it backwards through Reverse, so a non-collection
            // source is enumerated twice. The index starts at the last position and goes down with
            // each step.
            int index = source.Count() - 1;
            foreach(T item in source.Reverse()) {
                if(predicate(item)) {
                    return index;
                }
                index--;
            }
            return -1;
        }



        public static int Count<T>(this ICollection<T> source) {
            return source.Count;
        }








        public static int CountMany<T>(this IEnumerable<IEnumerable<T>> source) {
            // Counts each inner sequence with the non-generic Count and adds the counts through
            // the int Sum.
            return source.Sum(x => x.Count());
        }

        public static bool IsNullOrEmpty(this IEnumerable source) {
            return source is null || source.IsEmpty();
        }

        public static bool ThereIsOnlyOne(this IEnumerable source) {
            // CountToMax stops at 2, so an enumerated source is read at most two items deep. A
            // collection gives its exact count, and the result is true only for a count of exactly
            // one.
            return source.CountToMax(2) == 1;
        }

        //Homemade Count and isEmpty
        public static bool IsEmpty(this IEnumerable source) {
            // Collections answer from their count. Otherwise it tries to read one item.
            if(source is ICollection coll) {
                return coll.Count == 0;
            }

            foreach(object _ in source) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Chosen for lists and arrays typed as IList, reading Count directly.
        /// </summary>
        public static bool IsEmpty(this IList source) {
            return source.Count == 0;
        }
        #endregion

        #region string

        public static string ListString<T>(this IEnumerable<T> source, bool newLines = false) {
            // Buffering once means the emptiness check and the loop below do not enumerate the
            // source twice.
            source = source.ToList();
            if(source.IsEmpty()) {
                return "[]";
            }
            if(newLines) {
                // In newline mode, each item is followed by a newline and no brackets are added.
                return source.AggregateString(val => $"{val}\n");
            }

            StringBuilder result = new("[");
            foreach(T item in source) {
                result.Append($"{item}, ");
            }
            // The loop leaves a trailing ", ". Replacing those last two characters closes the
            // bracket: 1,2 becomes "[1, 2, " and then "[1, 2]".
            result.Replace(", ", "]", result.Length - 2, 2);
            return result.ToString();
        }

        public static string DictString<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> source) {
            source = source.ToList();
            if(source.IsEmpty()) {
                return "";
            }


            StringBuilder result = new();
            foreach(KeyValuePair<TKey, TValue> item in source) {
                // Writes each pair as "key => value" on its own line.
                result.AppendFormat("{0} => {1}\n", item.Key, item.Value);
            }

            // Trim removes the final newline, and also any whitespace at the start of the first
            // key or the end of the last value.
            return result.ToString().Trim();
        }

        #endregion

        public static IEnumerable<T> Empty<T>() {
            // Fully qualified because, inside this namespace, the plain name Enumerable refers to
            // this class.
            return System.Linq.Enumerable.Empty<T>();
        }
    }
}
