/*
 * Defines the Item payload and an api/items controller that returns envelopes. GET gives a fixed
 * list of apple and banana. POST logs the name, then echoes the item with code 200, or gives code
 * 400 with an error text and no data when the name is null or empty.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using MileZo.ComponentModels;

namespace ExampleApp;

/// <summary>
/// 物品。
/// </summary>
public class Item
{
    /// <summary>
    /// 物品名称。
    /// </summary>
    public string ItemName { get; set; }
}

/// <summary>
/// 物品接口。
/// </summary>
[Route("api/items")]
public class ItemsController : Controller
{
    private readonly ILogger<ItemsController> _logger;

    public ItemsController(ILogger<ItemsController> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// 物品列表。
    /// </summary>
    [HttpGet]
    public EnvelopMessage<List<Item>> Get()
    {
        return new EnvelopMessage<List<Item>>(200, null, "ok",
            new List<Item> { new() { ItemName = "apple" }, new() { ItemName = "banana" } });
    }

    /// <summary>
    /// 添加物品，名称为空时返回 400。
    /// </summary>
    [HttpPost]
    public EnvelopMessage<Item> Post([FromBody] Item item)
    {
        _logger.LogInformation("Item posted: {ItemName}", item.ItemName);
        // The 400 sits only in the envelope's Code; a plain returned object still gets HTTP status
        // 200, so callers must read the code from the body.
        if (string.IsNullOrEmpty(item.ItemName))
            return new EnvelopMessage<Item>(400, "item_name is required", null, null);
        return new EnvelopMessage<Item>(200, null, "ok", item);
    }
}
