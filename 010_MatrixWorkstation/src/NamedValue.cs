/*
 * Holds an integer id with a name, both fixed at construction.
 */
using System;

namespace Matrix.Workstation
{
	internal class NamedValue
	{
		public NamedValue(int id, string name)
		{
			Id = id;
			Name = name;
		}

		public int Id { get; }
		public String Name { get; }
	}
}
