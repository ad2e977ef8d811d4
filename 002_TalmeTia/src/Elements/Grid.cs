/*
 * A panel that lays out its children in rows and columns. Fixed rows and columns take their
 * size first; balanced ones share what is left by their '*' proportion.
 */
using System;
using System.Collections.Generic;
using TalmeTia.Common;

namespace TalmeTia.Elements
{
	[Serializable]
	public class Grid : Panel
	{
		public List<RowDefinition> RowDefinitions;
		public List<ColumnDefinition> ColumnDefinitions;

		public override void SetDefaults()
		{
			base.SetDefaults();

			RowDefinitions = new List<RowDefinition>();
			ColumnDefinitions = new List<ColumnDefinition>();
		}

		public override Rectangle GetTargetRectangle(Rectangle parentRectangle, object layoutData)
		{
			UIElement.GridData data = (layoutData as UIElement.GridData) ?? new UIElement.GridData();
			Rectangle result = parentRectangle;
			if (RowDefinitions != null && RowDefinitions.Count > 0)
			{
				Place(RowDefinitions.ConvertAll(r => r.SizeMode == RowDefinition.SizeModeType.Fixed ? r.Height : -r.BalancedProportion),
					parentRectangle.Y, parentRectangle.Height, data.GridRow, data.GridRowSpan, out result.Y, out result.Height);
			}
			if (ColumnDefinitions != null && ColumnDefinitions.Count > 0)
			{
				Place(ColumnDefinitions.ConvertAll(c => c.SizeMode == ColumnDefinition.SizeModeType.Fixed ? c.Width : -c.BalancedProportion),
					parentRectangle.X, parentRectangle.Width, data.GridColumn, data.GridColumnSpan, out result.X, out result.Width);
			}
			return result;
		}

		/// <summary>
		/// Finds the start and length of cells index..index+span-1 along one axis. Each size is a fixed
		/// length, or minus the '*' proportion of a balanced cell. A row or column of -1 means the first,
		/// a span of -1 means one cell.
		/// </summary>
		private static void Place(List<float> sizes, float start, float length, int index, int span, out float cellStart, out float cellLength)
		{
			float fixedTotal = 0.0f;
			float proportionTotal = 0.0f;
			foreach (float size in sizes)
			{
				if (size >= 0.0f) { fixedTotal += size; } else { proportionTotal -= size; }
			}
			float share = (proportionTotal > 0.0f) ? Math.Max(0.0f, length - fixedTotal) / proportionTotal : 0.0f;

			index = Math.Min(Math.Max(index, 0), sizes.Count - 1);
			span = Math.Max(span, 1);
			cellStart = start;
			cellLength = 0.0f;
			for (int i = 0; i < sizes.Count && i < index + span; i++)
			{
				float size = (sizes[i] >= 0.0f) ? sizes[i] : -sizes[i] * share;
				if (i < index) { cellStart += size; } else { cellLength += size; }
			}
		}
	}
}
