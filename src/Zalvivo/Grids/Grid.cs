/*
 * Describes a grid of cells centred on the world origin and converts between world positions, real
 * cell indices and a finer virtual lattice. Each real step spans subDiv virtual steps plus one
 * padding step. GridBuilder keeps its own Grid, whose subdivision is fixed at 2, and rebuilds the
 * ground mesh and collider on CRebuildGrid messages.
 */
namespace Zalvivo.Grids {
	using UnityEngine;
	using System;
	using System.Collections.Generic;
	using FullSerializer;
	using Zalvivo;
	using Zalvivo.Managers;
	using Zalvivo.InputSystem;
	using Zalvivo.Utils;
	using Zalvivo.Sim;
	using SollaVik;
	using Zalvivo.Data;

	[fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
	public class Grid {
		
		[SerializeField] int columns;
		[SerializeField] int rows;
		[SerializeField] int cellWidth;
		[SerializeField] int cellHeight;
		[SerializeField] int subDivColumns;
		[SerializeField] int subDivRows;
		/// <summary>
		/// CoordIsValid and NumExcludes treat a null list as empty, but Excludes returns the null
		/// itself.
		/// </summary>
		[SerializeField] List<Point> excludes;
		private int sectionPaddingWidth = 1;
		private int sectionPaddingHeight = 1;
		

        /// <summary>
        /// Default constructor for serializer
        /// </summary>
		public Grid() {
            sectionPaddingWidth = 1;
            sectionPaddingHeight = 1;
		}

		public Grid(int p_cols, int p_rows, int p_cellWidth, int p_cellHeight, int p_subDivCol, int p_subDivRow) {
			columns = p_cols;
			rows = p_rows;
			cellWidth = p_cellWidth;
			cellHeight = p_cellHeight;
			subDivColumns = p_subDivCol;
			subDivRows = p_subDivRow;
			excludes = new List<Point>();
		}

        /// <summary>
        /// The copy shares the source's exclude list, so marking a coordinate on either grid
        /// changes both.
        /// </summary>
        public Grid(Grid copy) {
            columns = copy.columns;
            rows = copy.rows;
            cellWidth = copy.cellWidth;
            cellHeight = copy.cellHeight;
            subDivColumns = copy.subDivColumns;
            subDivRows = copy.subDivRows;
            
            // This might be risky!
            excludes = copy.excludes;
        }

        public bool CoordIsValid(Point coord) {
            if(excludes == null) return true;
            return !excludes.Contains(coord);
        }

        /// <summary>
        /// A coordinate already in the list is not added again, so a single MarkCoordAsValid call,
        /// which removes one occurrence, clears it.
        /// </summary>
        public void MarkCoordAsInvalid(Point coord) {
            if(excludes == null) excludes = new List<Point>();
            if(!excludes.Contains(coord)) {
                excludes.Add(coord);
            }
        }

        public void MarkCoordAsValid(Point coord) {
            if(excludes == null) return;
            if(excludes.Contains(coord)) {
                excludes.Remove(coord);
            }
        }

		/// <summary>
		/// Finds the real cell and then scales it per axis; with subDivColumns 2 and padding 1,
		/// real column 3 maps to virtual column 9.
		/// </summary>
		public void ConvertWorldSpaceToVirtual(float x, float y, ref Point coord) {
			coord.x = GetCol(x)*subDivColumns	+ GetCol(x)*sectionPaddingWidth;
			coord.y = GetRow(y)*subDivRows 	+ GetRow(y)*sectionPaddingHeight;
		}

		public void ConvertWorldSpaceToReal(float x, float y, ref Point coord) {
			coord.x = GetCol(x);
			coord.y = GetRow(y);
		}

        /// <summary>
        /// Rounds to the nearest cell multiple, clamps to the half extents and truncates to int,
        /// writing y into z. With 4 columns of width 2, x 2.9 snaps to 2 and x 9 clamps to 4.
        /// </summary>
        public void SnapWorldSpaceToGrid(float x, float y, ref Vector3 coord) {
            coord.x = (int)Mathf.Clamp((float)Math.Round(x / cellWidth)	* cellWidth   , (Width * PivotX), (Width * 0.5f)  );
            coord.z = (int)Mathf.Clamp((float)Math.Round(y / cellHeight)	* cellHeight  , (Height * PivotY), (Height * 0.5f));
        }

		/// <summary>
		/// With subdivision 2 and padding 1, real (1,2) becomes virtual (3,6).
		/// </summary>
		public void ConvertRealCoordToVirtual(int x, int y, ref Point coord) {
			coord.x = x * subDivColumns + x * sectionPaddingWidth;
			coord.y = y * subDivRows 	+ y * sectionPaddingHeight;
		}

		public void ConvertRealCoordToVirtual(float x, float y, ref Point coord) {
			ConvertRealCoordToVirtual((int)x,(int)y, ref coord);
		}

		/// <summary>
		/// Counts from the lattice's minimum corner. With 3 columns of width 4 and subdivision 2,
		/// VirtualColumns is 11 and VirtualWidth is 22, so col 0 lies at x -11 and col 1 at -9.
		/// </summary>
		public void ConvertVirtualCoordToWorldSpace(int col, int row, ref Vector3 coord) {
			coord.x = (VirtualWidth * PivotX) 	+ (col * VirtualColSize);
			coord.z = (VirtualHeight * PivotY)	+ (row * VirtualRowSize);
		}

        /// <summary>
        /// With 4 columns of width 2, x 0 maps to -4 and x 1 maps to -2.
        /// </summary>
        public void ConvertRealCoordToWorldSpace(float x, float y, ref Vector3 coord) {
            coord.x = (Columns * cellWidth * PivotX) + x * cellWidth;
            coord.z = (Rows * cellHeight * PivotY) + y * cellHeight;
        }

		private int GetCol(float x) {
			// Each axis tests whether its own count is odd. With an odd count, cells are centred, so
			// floor is used; with an even count they are not, so round is used.
			if(MathUtils.IsOdd(columns)) {
				return (int)System.Math.Floor (OffsetLocalX(x));
			} 
			else {
				// Math.Round sends exact halves to the even integer, so 2.5 gives 2 and 3.5 gives
				// 4.
				return (int)System.Math.Round(OffsetLocalX(x));
			}
		}

		private int GetRow(float y) {
			if(MathUtils.IsOdd(rows)) {
				return (int)System.Math.Floor ( OffsetLocalY(y) );
			} 
			else {
				return (int)System.Math.Round( OffsetLocalY(y) );
			}
		}

		/// <summary>
		/// Moves the grid's minimum edge to 0 and measures in cells; with 4 columns of width 2, x 1
		/// gives (1+4)/8*4 = 2.5.
		/// </summary>
		private float OffsetLocalX(float x) {
			return ((x - Width*PivotX)/Width) * columns;
		}

		private float OffsetLocalY(float y) {
			return ((y - Height*PivotY)/Height) * rows;
		}

		public int VirtualColumns {
			get {
				return (columns+1)*subDivColumns + columns*sectionPaddingWidth;
			}
		}
		
		public int VirtualRows {
			get {
				return (rows+1)*subDivRows + rows*sectionPaddingHeight;
			}
		}

		/// <summary>
		/// This is wider than Width; for 3 columns of width 4 it gives 22 against 12.
		/// </summary>
		public float VirtualWidth {
			get {
				return (float)cellWidth/subDivColumns*VirtualColumns;
			}
		}
		
		public float VirtualHeight {
			get {
				return (float)cellHeight/subDivRows*VirtualRows;
			}
		}

		public float VirtualColSize {
			get {
				return (float)cellWidth/subDivColumns;
			}
		}

		public float VirtualRowSize {
			get {
				return (float)cellHeight/subDivRows;
			}
		}

		public int SubDivColumns {
			get {
				return subDivColumns;
			}
		}

		public int SubDivRows {
			get {
				return subDivRows;
			}
		}

		public int Columns {
			get {
				return columns;
			}
		}

		public int Rows {
			get {
				return rows;
			}
		}

		public int Width {
			get {
				return columns * cellWidth;
			}
		}
		
		public int Height {
			get {
				return rows * cellHeight;
			}
		}

		public int CellWidth {
			get {
				return cellWidth;
			}
		}
		
		public int CellHeight {
			get {
				return cellHeight;
			}
		}

		public float PivotX {
			get {
				return -0.5f;
			}
		}
		
		public float PivotY {
			get {
				return -0.5f;
			}
		}

        public List<Point> Excludes {
            get {
                return excludes;
            }
        }

        public int NumExcludes {
            get {
                return excludes == null ? 0 : excludes.Count;
            }
        }

        public override string ToString() {
            return "Grid { "
                +"columns:"+Columns
                +" rows:"+Rows
                +" cellWidth:"+CellWidth
                +" cellHeight:"+CellHeight
                +" subDivCols:"+SubDivColumns
                +" subDivRows:"+SubDivRows
                +" sectionPaddingWidth:"+sectionPaddingWidth
                +" sectionPaddingHeight:"+sectionPaddingHeight
                +"}"
            ;
        }
	} // END OF GRID

	/// <summary>
	/// Builds the ground mesh and collider from a Grid, and rebuilds it when CRebuildGrid is
	/// received, except between Dispose and the next CloneDefinition.
	/// </summary>
	public class GridBuilder {
		
		Transform parent;
		GOAssembler assembler;
		Mesh mesh;
		MeshFilter mf;
		BoxCollider bc;
		Grid definition;

		public GridBuilder(Transform parent) {
			this.parent = parent;

			Messenger.AddListener<CRebuildGrid>(OnRebuildGrid);
		}

		private void OnRebuildGrid(CRebuildGrid msg) {
			Build(msg.columns, msg.rows, msg.cellWidth, msg.cellHeight, msg.subdivColumns, msg.subdivRows, parent);
		}

		/// <summary>
		/// Subscribes to CRebuildGrid again, for use after Dispose. Only the counts and cell sizes
		/// are copied, so the source's subdivision and excludes are dropped.
		/// </summary>
		public void CloneDefinition(Grid other) {
			Messenger.AddListener<CRebuildGrid>(OnRebuildGrid);
			definition = new Grid(other.Columns, other.Rows, other.CellWidth, other.CellHeight, 2, 2);
		}

		public void CreateDefinition(int columns, int rows, int cellSize) {
			definition = new Grid(columns,rows,cellSize,cellSize,2,2);
		}

		/// <summary>
		/// Subdivision is fixed at 2 by 2, whatever subdivCols and subdivRows hold.
		/// </summary>
		public void CreateDefinition(int columns, int rows, int cellWidth, int cellHeight, int subdivCols, int subdivRows) {
			definition = new Grid(columns, rows, cellWidth, cellHeight, 2, 2);
		}

		public void Build(int columns, int rows, int cellWidth, int cellHeight, int subdivCols, int subdivRows, Transform parent) {
			CreateDefinition(columns, rows, cellWidth, cellHeight, subdivCols, subdivRows);
			Build(parent);
		}

		/// <summary>
		/// Returns silently when no definition exists. Each call makes a new mesh, while the
		/// assembler, material and layer are created once and then reused.
		/// </summary>
		public void Build(Transform parent) {
			if(definition == null) return;
			var pivot = new Vector2(definition.PivotX, definition.PivotY);
			mesh = MeshUtils.CreatePlane(definition.Width,definition.Height,definition.Columns,definition.Rows,Data.Orientation.Horizontal,pivot);
			mesh.name = "Grid";

			if(assembler == null) {
				var tileMaterial = ResourceManager.LoadMaterial("Ground");
				assembler = GOAssembler.Create().SetName("Grid").SetParent(parent).SetLayer("Ground").SetMaterial(tileMaterial);
            }

			// The flat collider is centred at half the grid size, and the object is moved by the
			// pivot, so together they cover the grid centred on the origin.
			assembler
			.SetBoxCollider(new Vector3(definition.Width, 0,definition.Height), new Vector3(definition.Width*0.5f,0,definition.Height*0.5f))
			.SetMesh(mesh)
            .SetPosition(new Vector3(pivot.x * definition.Width, 0, pivot.y * definition.Height));
		}

		/// <summary>
		/// Unsubscribes even if nothing was built; the next Build then creates a new assembler.
		/// </summary>
		public void Dispose() {
			Messenger.RemoveListener<CRebuildGrid>(OnRebuildGrid);
			if(assembler == null) return;
			assembler.Dispose();
			assembler = null;
		}

		public Grid grid { 
			get {
				return definition;
			}
		}


    } // END OF GRID BUILDER



}
