/*
 * Wraps a delegate as an IComparer, so a lambda can be passed where a comparer is needed.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ferr
{
  public class LambdaComparer<T> : IComparer<T> {
    private readonly System.Func<T, T, int> func;
    public LambdaComparer(System.Func<T, T, int> comparerFunc) {
      func = comparerFunc;
    }
    public int Compare(T x, T y) {
      // Returns the delegate's sign convention unchanged.
      return func.Invoke(x,y);
    }
  }
  public class SOUtil
  {
    public SOUtil () {
    }
  }
}
