namespace Agilent.TMDeveloper.ComponentModel.Connections
{
	/// <summary>
	/// A route through which a measurement reaches equipment: its elements in order, each going through
	/// one asset (an instrument, a switch, a cable, ...).
	/// </summary>
	public class Path
	{
		private readonly PathElementCollection m_elements = new PathElementCollection();

		/// <summary>
		/// Gets the elements of the path, in order from the measurement to the equipment.
		/// </summary>
		public PathElementCollection Elements
		{
			get { return m_elements; }
		}

		/// <summary>
		/// Gets the elements of the path that are currently switched in.
		/// </summary>
		/// <returns>The active elements, in path order.</returns>
		public PathElementCollection GetActivePathElements()
		{
			PathElementCollection active = new PathElementCollection();
			foreach (PathElement element in m_elements)
			{
				if (element.IsActive)
					active.Add(element);
			}
			return active;
		}
	}
}
