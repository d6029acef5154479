// 代替 MileZo 框架（MileZo.ComponentModels）的简易实现，框架包不可获取。
namespace MileZo.ComponentModels;

/// <summary>
/// 接口返回的消息信封。
/// </summary>
public class EnvelopMessage<T>
{
    /// <summary>
    /// 用于 JSON 反序列化。
    /// </summary>
    public EnvelopMessage()
    {
    }

    /// <summary>
    /// 构造函数。
    /// </summary>
    public EnvelopMessage(int code, string errMsg, string msg, T data)
    {
        Code = code;
        ErrMsg = errMsg;
        Msg = msg;
        Data = data;
    }

    /// <summary>
    /// 消息码，200 为成功。
    /// </summary>
    public int Code { get; set; }

    /// <summary>
    /// 错误信息。
    /// </summary>
    public string ErrMsg { get; set; }

    /// <summary>
    /// 提示信息。
    /// </summary>
    public string Msg { get; set; }

    /// <summary>
    /// 数据。
    /// </summary>
    public T Data { get; set; }
}
