// 代替 MileZo 框架（MileZo.Json）的简易实现，框架包不可获取。
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace MileZo.Json;

/// <summary>
/// 全局的 Json.NET 序列化设置。
/// </summary>
public static class JsonNetSerializerSettings
{
    /// <summary>
    /// 当前使用的设置，未设置时为 null。
    /// </summary>
    public static JsonSerializerSettings Instance { get; set; }

    /// <summary>
    /// 属性名为下划线小写（snake_case）的设置。
    /// </summary>
    public static JsonSerializerSettings SnakeCaseUnderscore { get; } = new()
    {
        ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() }
    };
}
