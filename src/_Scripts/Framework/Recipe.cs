/*
 * Holds a multiset of string keys with counts. Add and Remove adjust the counts, and an entry is
 * dropped once its count reaches zero or below. Equality compares contents: the same keys with the
 * same counts, regardless of insertion order. The hash is built the same order-independent way, so
 * equal recipes hash equally.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;

/// <summary>
/// 菜谱类，
/// 操作菜谱增删
/// </summary>
public class Recipe
{
    protected Dictionary<string, int> mRecipe = new Dictionary<string, int>();
    /// <summary>
    /// Returns the dictionary itself, so callers that modify Values change this recipe.
    /// </summary>
    public Dictionary<string, int> Values { get { return mRecipe; } }

    // 针对于  t1 == t2 的重载
    public override bool Equals(object obj)
    {
        // A non-Recipe object gives null here, and the operator then returns false because this
        // instance is never null.
        return this == obj as Recipe;
    }
    // 与 Equals 配套加入此函数消除 Warning 不加入会导致 HashMap 不走上述函数
    public override int GetHashCode()
    {
        // Each entry contributes its key's hash XOR its count, and the sum ignores order. Because
        // the hash follows the contents, changing a recipe that is used as a hash key changes its
        // bucket.
        int hash = 0;
        foreach (KeyValuePair<string, int> value in mRecipe)
            hash += value.Key.GetHashCode() ^ value.Value;
        return hash;
    }

    /// <summary>
    ///往该菜谱中添加sku（菜谱中应该只存最细粒度的类型，优化查询性能）
    /// </summary>
    /// <param name="recipeKey">菜谱中食物类型</param>
    /// <param name="count">添加的数量</param>
    public void Add(string recipeKey, int count = 1)
    {
        // Repeated adds accumulate: Add("a") twice stores a → 2.
        if (mRecipe.ContainsKey(recipeKey))
            mRecipe[recipeKey] += count;
        else
            mRecipe.Add(recipeKey, count);
    }

    /// <summary>
    /// 删减菜谱中食物类型数量
    /// </summary>
    /// <param name="recipeKey">sku类型</param>
    /// <param name="count">删减数量</param>
    public void Remove(string recipeKey, int count = 1)
    {
        // Removing a key that is absent does nothing.
        if (mRecipe.ContainsKey(recipeKey))
        {
            mRecipe[recipeKey] -= count;
            // For example, {a: 2} followed by Remove("a", 3) gives -1, so the key is dropped
            // rather than kept with a negative count.
            if (mRecipe[recipeKey] <= 0)
                mRecipe.Remove(recipeKey);
        }
    }

    /// <summary>
    /// 清空菜谱
    /// </summary>
    public void Clear()
    {
        mRecipe.Clear();
    }

    /// <summary>
    ///判断菜谱中的相同的食物
    /// </summary>
    /// <param name="r1">菜谱</param>
    /// <param name="r2">菜谱</param>
    /// <returns></returns>
    public static bool operator ==(Recipe r1,Recipe r2)
    {
        // Two nulls compare equal, and one null compares unequal. Otherwise the counts of entries
        // must match and every key of r1 must be in r2 with the same count; given equal sizes,
        // that makes both key sets identical.
        if (object.ReferenceEquals(r1, null) || object.ReferenceEquals(r2, null))
            return object.ReferenceEquals(r1, r2);
        bool result = true;
        if (r1.Values.Count == r2.Values.Count)
        {
            foreach (KeyValuePair<string, int> value in r1.Values)
            {
                if (!r2.Values.ContainsKey(value.Key) || r2.Values[value.Key] != value.Value)
                {
                    result = false;
                    break;
                }
            }
        }
        else
            result = false;
        return result;
    }
    /// <summary>
    /// 判断菜谱中不相同的食物
    /// </summary>
    /// <param name="r1"></param>
    /// <param name="r2"></param>
    /// <returns></returns>
    public static bool operator !=(Recipe r1, Recipe r2)
    {
        return !(r1 == r2);
    }

    /// <summary>
    ///查询指定类型的食物数量
    /// </summary>
    /// <param name="typePrefix"></param>
    /// <returns></returns>
    public int QueryTypeQuantity(string typePrefix)
    {
        int total = 0;
        foreach (KeyValuePair<string, int> type in Values)
        {
            // Sums across every key with this prefix: with "meat_a" → 2 and "meat_b" → 1, the
            // prefix "meat" gives 3.
            if (type.Key.StartsWith(typePrefix))
                total += type.Value;
        }
        return total;
    }

}
