/*
 * A serializable graph edge held as two integer node indices, start and end.
 */
using System;

namespace game
{
	[Serializable]
    /// <summary>
    /// Структура ребра
    /// </summary>
    public struct Edge
    {
        public int start;
        public int end;
    }
}
