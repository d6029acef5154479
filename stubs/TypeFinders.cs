// 代替 MileZo 框架（MileZo.TypeFinders）的简易实现，框架包不可获取。
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MileZo.TypeFinders;

/// <summary>
/// 类型查找器。
/// </summary>
public interface ITypeFinder
{
    /// <summary>
    /// 查找可赋值给 <typeparamref name="T"/> 的类。
    /// </summary>
    IEnumerable<Type> FindClassesOfType<T>(bool onlyConcreteClasses);
}

/// <summary>
/// 在当前应用程序域已加载的程序集中查找类型。
/// </summary>
public class AppDomainTypeFinder : ITypeFinder
{
    /// <inheritdoc />
    public IEnumerable<Type> FindClassesOfType<T>(bool onlyConcreteClasses)
    {
        return AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(GetTypes)
            .Where(type => type.IsClass && typeof(T).IsAssignableFrom(type)
                           && (!onlyConcreteClasses || !type.IsAbstract))
            .ToList();
    }

    private static IEnumerable<Type> GetTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            return e.Types.Where(type => type != null);
        }
    }
}
