/*
 * Keeps each circuit entity's Connections array, a fixed set of slots that hold unit offsets
 * toward linked neighbours; a Point.zero slot is empty. UpdateConnections rebuilds one entity's
 * links and writes the matching reverse link on each neighbour. RemoveConnection clears the slots
 * that point at a removed cell.
 */
using System;
using System.Collections.Generic;
using SollaVik;
using Zalvivo.Interfaces;
using Zalvivo.Sim;

namespace Zalvivo.Managers
{
	public class ConnectionManager
	{

		public ConnectionManager(ModuleRefs modules)
		{
		}

		public void UpdateConnections(ICircuitEntityBehaviour entity, Func<Point, List<ICircuitEntityBehaviour>> getNeighbours)
		{
			if (entity == null)
			{
				return;
			}

			// Only this entity's slots are reset. Each neighbour keeps its existing links and only
			// gains the reverse one below.
			ClearConnections(entity);

			List<ICircuitEntityBehaviour> neighbours = getNeighbours(entity.Data.Coord);

			foreach (ICircuitEntityBehaviour neighbour in neighbours)
			{
				AddRelativeCoord(entity, neighbour.Data.Coord);
				AddRelativeCoord(neighbour, entity.Data.Coord);
			}
		}

		public void RemoveConnection(ICircuitEntityBehaviour circuitEntity, Point removedCoord)
		{
			if (circuitEntity == null)
			{
				return;
			}
			int connectionCount = circuitEntity.Data.Connections.Length;
			for (int i = 0; i < connectionCount; i++)
			{
				Point point = circuitEntity.Data.Connections[i];
				// Slots hold offsets, so the target cell is the offset plus the entity's coord: an
				// entity at (3,3) with slot (0,1) matches removed coord (3,4).
				if (point + circuitEntity.Data.Coord == removedCoord)
				{
					circuitEntity.Data.Connections[i] = Point.zero;
				}
			}
		}

		public void ClearConnections(ICircuitEntityBehaviour entity)
		{
			for (int i = 0; i < entity.Data.Connections.Length; i++)
			{
				entity.Data.Connections[i] = Point.zero;
			}
		}

		public void AddRelativeCoord(ICircuitEntityBehaviour circuitEntity, Point neighbour)
		{
			// Each test that holds adds its own offset, so a neighbour meeting more than one test
			// fills more than one slot.
			if (neighbour.Below(circuitEntity.Data.Coord))
			{
				AddConnection(circuitEntity, Point.down);
			}

			if (neighbour.Right(circuitEntity.Data.Coord))
			{
				AddConnection(circuitEntity, Point.right);
			}

			if (neighbour.Above(circuitEntity.Data.Coord))
			{
				AddConnection(circuitEntity, Point.up);
			}

			if (neighbour.Left(circuitEntity.Data.Coord))
			{
				AddConnection(circuitEntity, Point.left);
			}
		}

		private void AddConnection(ICircuitEntityBehaviour circuitEntity, Point coord)
		{
			// Finds the first slot equal to default(Point). If none is free, the new direction is
			// silently dropped.
			int index = GetConnectionIndex(circuitEntity);

			// No point
			if (index < 0)
			{
				return;
			}
			// Point not present in connections. Lets add it
			if (GetConnectionIndex(circuitEntity, coord) < 0)
			{
				circuitEntity.Data.Connections[index] = coord;
			}
		}

		private int GetConnectionIndex(ICircuitEntityBehaviour entity, Point coord = default(Point))
		{
			for (int i = 0; i < entity.Data.Connections.Length; i++)
			{
				if (entity.Data.Connections[i] == coord)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
