// Stand-in for the Volo.Abp.AutoMapper package: the options naming the AutoMapper profiles the object mapper uses.
using System.Reflection;
using AutoMapper;

namespace Volo.Abp.AutoMapper
{
    public class AbpAutoMapperOptions
    {
        /// <summary>
        /// 映射所用的 AutoMapper Profile 类型
        /// </summary>
        public List<Type> ProfileTypes { get; } = new();

        /// <summary>
        /// 加入模块所在程序集里的全部 Profile
        /// </summary>
        public void AddMaps<TModule>()
        {
            Type[] types;
            try
            {
                types = typeof(TModule).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // 没有 WPF 运行时（Linux 上的测试）时视图类型加载不了，Profile 不受影响
                types = e.Types;
            }
            ProfileTypes.AddRange(types.Where(t => t != null && t.IsSubclassOf(typeof(Profile)) && !t.IsAbstract));
        }
    }
}
