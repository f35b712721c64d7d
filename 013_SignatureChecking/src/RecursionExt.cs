/*
 * Walks a tree depth-first without recursion, lazily yielding each node before its children, using
 * an explicit stack of pending nodes.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

public static class RecursionExt {
    public static IEnumerable<T> EnumerateRecurse<T>([NotNull] this T root, [NotNull] System.Func<T, System.Collections.Generic.IEnumerable<T>> getChildrenAction) {
        var roots = new System.Collections.Generic.Stack<T>();
        roots.Push(root);
        while (roots.Any()) {
            var currentRoot = roots.Pop();
            yield return currentRoot;
            // Children are pushed in order, so the last child returned is popped and yielded
            // first.
            foreach (var c in getChildrenAction(currentRoot)) {
                roots.Push(c);
            }
        }
    }
}
