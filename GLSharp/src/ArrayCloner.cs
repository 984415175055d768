using System;
using System.Collections.Generic;

namespace GLSharp
{
	public static class ArrayCloner
	{
		/// <summary>
		/// Clone object[][].
		/// </summary>
		/// <typeparam name="T">The type of array.</typeparam>
		/// <param name="array">The array you wae clone.</param>
		/// <returns></returns>
		public static T[][] Clone<T>(T[][] array)
		{
			// A null outer array gives null; a null inner array stays null in the result.
			if (array == null)
				return null;

			int dim = array.Length;
			int dim2 = 0;
			T[][] newArray = new T[dim][];
			for (int i = 0; i < dim; i++)
			{
				if (array[i] != null)
				{
					dim2 = array[i].Length;
					newArray[i] = new T[dim2];
					for (int j = 0; j < dim2; j++)
					{
						// Only the two array levels are new; elements are copied by assignment, so
						// reference-type elements are shared with the source.
						newArray[i][j] = array[i][j];
					}
				}
			}

			return newArray;
		}
		/// <summary>
		/// Clone the contents of the one-dimensional array.
		/// </summary>
		/// <typeparam name="CloneableT"></typeparam>
		/// <param name="array"></param>
		/// <returns></returns>
		public static CloneableT[] CloneCloneable<CloneableT>(CloneableT[] array) where CloneableT : ICloneable
		{
			// Every element is cloned through ICloneable; a null element or null array throws
			// NullReferenceException.
			int dim = array.Length;
			CloneableT[] result = new CloneableT[dim];
			for (int i = 0; i < dim; i++)
			{
				result[i] = (CloneableT)array[i].Clone();
			}
			return result;
		}

		public static List<CloneableT> CloneCloneable<CloneableT>(List<CloneableT> list) where CloneableT : ICloneable
		{
			int count = list.Count;
			List<CloneableT> result = new List<CloneableT>();
			for (int i = 0; i < count; i++)
			{
				result.Add((CloneableT)list[i].Clone());
			}
			return result;
		}
	}
}
