/*
 * Single shared factory that creates renderables by type. BaseRenderable is constructed directly;
 * any other type is created from the serialization info registered under the enum value's name as
 * class tag, and the result is null if that instance is not a BaseRenderable_New.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence.Reflection;
using QUADATO.Harness.Graphics.Renderables.Common;

namespace QUADATO.Harness.Graphics.Geometrics
{
    public class RenderableFactory:Singleton<RenderableFactory>
    {
        private RenderableFactory() { }


        public BaseRenderable_New CreateRenderable(RENDERABLE_TYPE type)
        {
            if (type == RENDERABLE_TYPE.BaseRenderable)
            {
                return new BaseRenderable_New();
            }
            else
            {
                var info = ClassSerializationInfoCollection.Instance.GetByClassTag(type.ToString());                
                return info.CreateInstance() as BaseRenderable_New;
            }            
        }
    }
}
