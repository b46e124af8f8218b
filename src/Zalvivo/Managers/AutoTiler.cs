/*
 * Computes a tile index for a grid cell from which adjacent circuit entities connect to it, and
 * hands the cell and index to a callback. Callers chain Create, then OnProcess, then call Execute
 * for each cell. Neighbours come from the entity module and pass through ConnectionValidator
 * before they are counted.
 */
using System;
using System.Collections.Generic;
using Zalvivo.Interfaces;
using Zalvivo.Sim;

namespace Zalvivo.Managers
{
	public class AutoTiler
	{
		private Action<Point, int> callback = null;
		private bool processSelf = false;
		private ModuleRefs modules;

		public AutoTiler(ModuleRefs modules)
		{
			this.modules = modules;
		}

		public static AutoTiler Create(ModuleRefs modules)
		{
			return new AutoTiler(modules);
		}

		public AutoTiler OnProcess(Action<Point, int> callback)
		{
			this.callback = callback;
			return this;
		}

		public AutoTiler ProcessSelf(bool processSelf)
		{
			this.processSelf = processSelf;
			return this;
		}

		public void Execute(Point coord)
		{
			GetNeighbours(coord, (neighbours) =>
			{
				UpdateEntity(coord, neighbours);
			});
		}

		private void UpdateEntity(Point coord, List<Point> neighbours)
		{
			// With no callback set, Execute still looks up the neighbours but reports nothing.
			if (callback != null)
			{
				callback(coord, GetMeshIndex(coord, neighbours));
			}
		}

		private void UpdateNeighbours(Point coord, List<Point> neighbours)
		{
			foreach (Point neighbour in neighbours)
			{
				GetNeighbours(neighbour, (grandNeighbours) =>
				{
					if (processSelf)
					{
						grandNeighbours.Add(coord);
					}
					UpdateEntity(neighbour, grandNeighbours);
				});
			}
		}

		private void GetNeighbours(Point coord, Action<List<Point>> cb = null)
		{
			List<ICircuitEntityBehaviour> neighbourEntities = new List<ICircuitEntityBehaviour>(4);
			// The list is filled through the ref argument. Its capacity of 4 matches the four grid
			// directions.
			modules.entities.GetNeighbours(coord, ref neighbourEntities);
			// Remove one way neighbours
			List<ICircuitEntityBehaviour> filtered = ConnectionValidator.FilterNeighbours(coord, neighbourEntities);

			List<Point> neighbourPoints = new List<Point>(filtered.Count);
			foreach (ICircuitEntityBehaviour neighbourEntity in filtered)
			{
				neighbourPoints.Add(neighbourEntity.Data.Coord);
			}

			if (cb != null)
			{
				cb(neighbourPoints);
			}
		}

		/// <summary>
		/// Each neighbour adds its direction value, so the result combines up = 1, right = 2, down
		/// = 4 and left = 8.
		/// </summary>
		private int GetMeshIndex(Point realCoord, List<Point> neighbours)
		{
			int meshIndex = 0;
			foreach (Point neighbourCoord in neighbours)
			{
				meshIndex += CalculateMeshIndex(realCoord, neighbourCoord);
			}
			return meshIndex;
		}

		private static int CalculateMeshIndex(Point entityCoord, Point neighbourCoord)
		{
			// The y tests come before the x tests, so a neighbour that differs in both counts only
			// by y. A neighbour at the same coord adds 0. For example, a cell at (2,2) with
			// neighbours at (2,3) and (1,2) gets 1 + 8 = 9.
			return (neighbourCoord.y > entityCoord.y ? 1 : ((neighbourCoord.x > entityCoord.x) ? 2 : ((neighbourCoord.y < entityCoord.y) ? 4 : ((neighbourCoord.x < entityCoord.x) ? 8 : 0))));
		}
	}
}
