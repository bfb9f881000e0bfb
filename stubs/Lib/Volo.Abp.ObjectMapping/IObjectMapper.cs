// Stand-in for the Volo.Abp.ObjectMapping package: the object mapper the view models are given.
namespace Volo.Abp.ObjectMapping
{
    /// <summary>
    /// 对象映射
    /// </summary>
    public interface IObjectMapper
    {
        TDestination Map<TSource, TDestination>(TSource source);
    }
}
