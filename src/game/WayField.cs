using System.Collections.Generic;
using UnityEngine;

namespace game
{
    /// <summary>
    /// Grid of cells with A* search; cells are stored row by row at index x + wCount * y.
    /// </summary>
    public class WayField : MonoBehaviour
    {
        public static WayField Instance { get; private set; }

        public int hCount;
        public int wCount;
        public Vector2 size;
        public Vector2 shift;

        [SerializeField, HideInInspector]
        private Cell[] cells = new Cell[0];

        public float A = 90; //в каком физическом развороте расположено игровое поле
        public float zRotation = 10; //разворот поля по оси Z в градусах

        void Awake()
        {
            Instance = this;
        }

        public void TryResize()
        {

            // Resizing replaces every cell and loses all types; a grid of the same total size is
            // left as it was.
            if (cells.Length != hCount * wCount)
            {
                cells = new Cell[hCount * wCount];
                int index = 0;
                for (int i = 0; i < hCount; i++)
                {
                    for (int j = 0; j < wCount; j++)
                    {
                        cells[index] = new Cell();
                        index++;
                    }
                }
            }
        }

        #region Cells functions

        private bool isOutOfRange(Point p)
        {
            if (p.x < 0 || p.x >= wCount)
            {
                return true;
            }

            if (p.y < 0 || p.y >= hCount)
            {
                return true;
            }

            return false;
        }

        private bool isOutOfRange(int x, int y)
        {
            return isOutOfRange(new Point(x, y));
        }

        public ROAD_CELL_TYPE GetType(int x, int y)
        {
            // Outside the grid reads as a wall, so searches stop at the edges.
            if (isOutOfRange(x, y))
                return ROAD_CELL_TYPE.WALL;

            return cells[x + wCount * y].type;
        }

        private Cell getCell(Point p)
        {
            return cells[p.x + wCount * p.y];
        }

        public void SetCell(int i, int j, ROAD_CELL_TYPE type)
        {
            if (isOutOfRange(i, j))
                return;

            cells[i + wCount * j].type = type;
        }

        public void AddToCell(int i, int j, ROAD_CELL_TYPE type)
        {
            if (isOutOfRange(i, j))
                return;

            cells[i + wCount * j].type |= type;
        }

        public void RemoveFromCell(int i, int j, ROAD_CELL_TYPE type)
        {
            if (isOutOfRange(i, j))
                return;

            if (isCellType(i, j, type))
            {
                Cell cell = cells[i + wCount * j]; 
                // Subtracting is the same as removing the flag only because isCellType has
                // confirmed all its bits are set.
                cell.type = cell.type - (int)type;
            }
        }

        public bool isCellType(int i, int j, ROAD_CELL_TYPE type)
        {
            // EMPTY has no bits, so it must match exactly; any other type matches when all of its
            // bits are present.
            if (type == ROAD_CELL_TYPE.EMPTY)
                return (GetType(i,j) == type);

            return (GetType(i,j) & type) == type;
        }
        #endregion

        #region A star

        /// <summary>
        ///     Манхэттенская оценка растояния между точками
        /// </summary>
        private int heuristic(Point a, Point b)
        {
            int dX = System.Math.Abs(a.x - b.x);
            int dY = System.Math.Abs(a.y - b.y);
            return dX + dY;
        }

        /// <summary>
        ///     Отдаёт четыре соседних объекта точке
        /// </summary>
        private Point[] getNeighbours(Point p)
        {
            return new Point[]
            {
                 new Point(p.x, p.y + 1),
                 new Point(p.x, p.y - 1),
                 new Point(p.x + 1, p.y),
                 new Point(p.x - 1, p.y)
            };
        }

        private bool isPassClose(Point p, ROAD_CELL_TYPE need, ROAD_CELL_TYPE block)
        {
            if (isOutOfRange(p))
                return true; //Блокер, видит только стены

            var cellType = getCell(p).type;
            if ((cellType & need) != need)
                return true; //Блокер, без нужного объекта

            if ((cellType & block) != 0)
                return true; //Блокер, наличие блокирующего объекта

            return false;
        }

        private List<Point> FindPath(Point start, Point goal, ROAD_CELL_TYPE need, ROAD_CELL_TYPE block)
        {
            List<Point> opened = new List<Point>(); //список рассмотренных/недорассмотренных точек
            List<Point> closed = new List<Point>(); //список рассмотренных точек
            opened.Add(start);

            var cell = getCell(start);

            // Point.empy ends the back-walk in getPassForNode.
            cell.previous = Point.empy; //первая точка ни чего не значит
            cell.cost = 0;
            cell.fullCost = heuristic(start, goal); //эти параметры можно указать и в конструкторе

            while (opened.Count > 0)
            {
                // The whole list is sorted every step, so the lowest fullCost comes first; this is
                // O(n log n) per expanded node.
                opened.Sort((Point x, Point y) => { return getCell(x).fullCost - getCell(y).fullCost; });

                Point current = opened[0];
                opened.RemoveAt(0);
                closed.Add(current);

                var currentCost = getCell(current).cost + 1;

                Point[] neighbourPoints = getNeighbours(current); //получить четыре соседних страны

                for (int j = 0; j < neighbourPoints.Length; j++)
                {
                    Point neighbourPoint = neighbourPoints[j];
                    // The goal is accepted as soon as it neighbours a node, before isPassClose, so
                    // a blocked goal can still be reached.
                    if (Point.Compare(neighbourPoint, goal)) //если мы дошли до конца возвращаем путь
                    {
                        getCell(goal).previous = current;
                        return getPassForNode(goal);
                    }

                    if (isPassClose(neighbourPoint, need, block) || closed.Exists((Point node) => Point.Compare(node, neighbourPoint)))
                        continue;

                    int openedIndex = opened.FindIndex((Point node) => Point.Compare(node, neighbourPoint));
                    var neighbourCell = getCell(neighbourPoint);

                    if (openedIndex < 0) //если эта страна не в списке
                    {
                        opened.Add(neighbourPoint); //добавляем
                        neighbourCell.cost = currentCost;
                        neighbourCell.fullCost = currentCost + heuristic(neighbourPoint, goal);
                        neighbourCell.previous = current;
                    }
                    else if (neighbourCell.cost > currentCost) //если эта страна в списке, но более выгодна по пройденому пути
                    {
                        // Lowers fullCost by the same amount cost falls, because the heuristic
                        // part is unchanged.
                        neighbourCell.fullCost -= (neighbourCell.cost - currentCost); //исправляем расчёт нового пути с учётом минимизации
                        neighbourCell.cost = currentCost;
                        neighbourCell.previous = current;
                    }
                }
            }

            // Returns null when no path exists; start and goal must be in range since getCell does
            // not check.
            return null;
        }

        private List<Point> getPassForNode(Point goal)
        {

            List<Point> result = new List<Point>();

            //перебор вершин до вершины равной Point.empy, потому что Point.empy.previous = Point.empy
            for (Point cur = goal; !Point.Compare(cur, Point.empy); cur = getCell(cur).previous)
            {
                result.Add(cur);
            }

            result.Reverse(); //реверс пути. Поскольку по этому пути будут идти объекты, а не на нём обратно
            return result;
        }

        #endregion

        struct Point
        {
            public int x; //Номер клетки по Х
            public int y; //Номер клетки по Y

            public static bool Compare(Point pointA, Point pointB)
            {
                return (pointA.x == pointB.x && pointA.y == pointB.y);
            }

            public Point(int _x, int _y)
            {
                x = _x;
                y = _y;
            }

            public static Point empy = new Point(-1, -1);
        }

        [System.Serializable]
        class Cell
        {
            public ROAD_CELL_TYPE type;

            /// <summary>
            ///     Фактичная стоимость пути до данной точки
            /// </summary>
            public int cost;

            /// <summary>
            ///     Примерная полная стоимость пути через данную точку
            /// </summary>
            public int fullCost;

            /// <summary>
            ///     Предыдущая вершина
            /// </summary>
            public Point previous;
        }
    }
}
