/*
 * Adapts delegates to the comparer interfaces that sorting and collection APIs accept: Cmp wraps a
 * Comparison as an IComparer, and Eql wraps a two-argument predicate as an IEqualityComparer.
 */
using System;
using System.Collections.Generic;

namespace Syriren
{
	public class Cmp<T> : IComparer<T>
	{
		private readonly Comparison<T> m_cmp;

		public Cmp(Comparison<T> cmp)
		{
			this.m_cmp = cmp;
		}

		/// <summary>
		/// The delegate's sign orders the pair: negative puts lhs first, zero ties, positive puts
		/// rhs first.
		/// </summary>
		public int Compare(T lhs, T rhs)
		{
			return this.m_cmp(lhs, rhs);
		}

		public static Cmp<T> From(Comparison<T> comparison)
		{
			return new Cmp<T>(comparison);
		}
	}

	public class Eql<T> : IEqualityComparer<T>
	{
		private readonly Func<T, T, bool> m_eql;

		public Eql(Func<T, T, bool> eql)
		{
			this.m_eql = eql;
		}

		public static Eql<T> From(Func<T, T, bool> eql)
		{
			return new Eql<T>(eql);
		}

		public bool Equals(T lhs, T rhs)
		{
			return this.m_eql(lhs, rhs);
		}

		public int GetHashCode(T obj)
		{
			// The predicate gives no hash, so every item shares one and Equals decides.
			return 0;
		}
	}
}
