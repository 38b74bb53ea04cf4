/*
 * A class-level attribute whose path argument is accepted but never stored.
 */
using System;

/// <summary>
/// 单例在场景中的路径（仅作标记）
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class MonoSingletonPathAttribute : Attribute
{
    public MonoSingletonPathAttribute(string path)
    {
    }
}
