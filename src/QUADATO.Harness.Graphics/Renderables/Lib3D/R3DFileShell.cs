namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    using System;
    using QUADATO.Harness.Core.Attributes;
    using QUADATO.Harness.MathLib;
    using Harness.Common.Persistence;
    using MathLib.DataHolders;
    using QUADATO.Harness.Graphics.Renderables.Common;
    using QUADATO.Harness.Graphics.Geometrics;
    using Core;

    /// <summary>
    /// Оболочечный объект.
    /// </summary>
    [Serializable]
    [SerializedClass("r_f_shell")]
    public class R3DFileShell : R3DFileEntity
    {
        /// <summary>
        /// Точки, использующиеся для расчета некоторых свойств.
        /// </summary>
        [NonSerialized]
        private Point3[] _points;

        /// <summary>
        /// Грани, использующиеся для расчета некоторых свойств.
        /// </summary>
        [NonSerialized]
        private int[] _faces;

        /// <summary>
        /// Нормали, использующиеся для расчета некоторых свойств.
        /// </summary>
        [NonSerialized]
        private Vector3[] _normals;

        /// <summary>
        /// Текстурные координаты, использующиеся для расчета некоторых свойств.
        /// </summary>
        [NonSerialized]
        private TCoord[] _tcoords;

        /// <inheritdoc />
        protected R3DFileShell()
            : base()
        {
        }

        /// <summary>
        /// Возвращает набор точек в фигуре.
        /// </summary>
        public Point3[] InternalPoints
        {
            get
            {
                if(Attached == false)
                {
                    return _points;
                }

                return GraphicsLibrary.Instance.GetShellPoints(this);
            }
        }

        /// <summary>
        /// Извлекает или устанавливает координаты точек для объекта.
        /// </summary>
        public Point3[] Points
        {
            // Returns a new array each call, with every point transformed by Position.NetMatrix,
            // or null when there are no points. The setter stores the array untransformed, so a
            // value written and read back differs unless the matrix is identity.
            get
            {
                Point3[] points = InternalPoints;

                if(points != null)
                {
                    Point3[] local = new Point3[points.Length];
                    Matrix4 trans = Position.NetMatrix;
                    for(int i = 0; i < local.Length; i++)
                    {
                        local[i] = trans * points[i];
                    }

                    return local;
                }

                return null;
            }

            set
            {
                _points = value;
            }
        }

        /// <summary>
        /// Извлекает или устанавливает описание граней оболочечной фигуры.
        /// </summary>
        public int[] Faces
        {
            get
            {
                if(Attached == false)
                {
                    return _faces;
                }

                return GraphicsLibrary.Instance.GetShellFaces(this);
            }
            set
            {
                _faces = value;
            }
        }

        /// <summary>
        /// Извлекает или устанавливает координаты нормалей для оболочечной фигуры по умолчанию.
        /// </summary>
        public Vector3[] Normals
        {
            get
            {
                if(Attached == false)
                {
                    return _normals;
                }

                return GraphicsLibrary.Instance.GetShellNormals(this);
            }
            set
            {
                _normals = value;
            }
        }

        /// <summary>
        /// Извлекает или устанавливает координаты текстурных координат для оболочечной фигуры по умолчанию.
        /// </summary>
        public TCoord[] TexCoords
        {
            get
            {
                if(Attached == false)
                {
                    return _tcoords;
                }

                return GraphicsLibrary.Instance.GetShellTexCoords(this);
            }
            set
            {
                _tcoords = value;
            }
        }

        /// <inheritdoc />
        protected override RENDERABLE_TYPE RenderableType
        {
            get { return RENDERABLE_TYPE.r_f_shell; }
        }
    }
}
