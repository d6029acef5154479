// 代替 MileZo 框架（MileZo.Infrastructure）的简易实现，框架包不可获取。
namespace MileZo.Infrastructure;

/// <summary>
/// 进程内的单例容器。
/// </summary>
public static class Singleton<T>
{
    /// <summary>
    /// 单例实例。
    /// </summary>
    public static T Instance { get; set; }
}
