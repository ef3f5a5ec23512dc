// The player's presses, typed: `Type.Method args` calls a script's public method as a button's OnClick
// would, `Type.Member` prints what the player sees of it; `Type[i]` names the i-th active object holding Type;
// a key's name alone (`Escape`) presses that key.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public static class Presses
{
    /// <summary>
    /// Matches a script name with an optional index, e.g. "Player[2]" gives group 1 "Player" and
    /// group 2 "2"; used for the part before the first dot and again for arguments.
    /// </summary>
    static readonly Regex Target = new Regex(@"^(\w+)(?:\[(\d+)\])?$");
    const BindingFlags Members = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;

    // Runs one typed line between frames and returns what it prints.
    public static string Run(string line)
    {
        // A double-quoted run becomes one word without its quotes, so `Type.Method "a b"` gives
        // the words Type.Method and a b; other words split on whitespace.
        List<string> words = Regex.Matches(line.Trim(), "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToList();
        if (words.Count == 0) return null;
        string head = words[0];
        int dot = head.IndexOf('.');
        // Enum.TryParse also accepts numeric text, so a head starting with a digit is kept from
        // being pressed as a key.
        if (dot < 0 && Enum.TryParse(head, out KeyCode key) && !char.IsDigit(head[0])) { EngineHost.PressKey(key); return null; }
        if (dot < 0) return "no member named in '" + head + "'";
        Match target = Target.Match(head.Substring(0, dot));
        Type type = target.Success ? ScriptType(target.Groups[1].Value) : null;
        if (type == null) return "no script '" + head.Substring(0, dot) + "'";
        string[] path = head.Substring(dot + 1).Split('.');
        object owner = null;
        string error = null;
        // Finds the object only when first needed and caches it in owner, so a static member needs
        // no active object; as the loop overwrites owner with each value read, later calls return
        // the value the next segment is read from.
        Func<object> holder = () => owner ?? (owner = Find(type, target.Groups[2].Success ? int.Parse(target.Groups[2].Value) : 0, out error));
        for (int i = 0; i < path.Length; i++)
        {
            Type at = owner?.GetType() ?? type;
            bool last = i == path.Length - 1;
            // Methods count only on the last segment; an earlier segment must be a field or
            // property, and a field wins over a property of the same name.
            MethodInfo[] methods = at.GetMethods(Members).Where(m => m.Name == path[i]).ToArray();
            if (methods.Length > 0 && last)
                return Call(methods, words.Skip(1).ToArray(), holder, ref error);
            MemberInfo member = (MemberInfo)at.GetField(path[i], Members) ?? at.GetProperty(path[i], Members);
            if (member == null) return "no member '" + path[i] + "' in " + at.Name;
            bool isStatic = member is FieldInfo f ? f.IsStatic : ((PropertyInfo)member).GetMethod.IsStatic;
            object from = isStatic ? null : holder();
            if (!isStatic && from == null) return error;
            try { owner = member is FieldInfo fi ? fi.GetValue(from) : ((PropertyInfo)member).GetValue(from); }
            catch (TargetInvocationException e) { return path[i] + ": " + e.InnerException.Message; }
            // E.g. Player.Hero.Name with Hero null prints "Player.Hero is null".
            if (!last && owner == null) return string.Join(".", path.Take(i + 1)) + " is null";
            if (last) return head + " = " + Show(owner);
        }
        return null;
    }

    static Type ScriptType(string name)
    {
        // Assembly.GetType wants the full name, so a bare name finds only top-level types outside
        // any namespace in ServerController's assembly.
        Type type = typeof(ServerController).Assembly.GetType(name);
        return type != null && !type.IsNested ? type : null;
    }

    static object Find(Type type, int index, out string error)
    {
        error = null;
        if (!typeof(Component).IsAssignableFrom(type)) { error = type.Name + " is no script on an object"; return null; }
        List<Component> found = EngineHost.ActiveObjects(type);
        // Index 2 with two active objects gives "no active Type[2]"; an error at index 0 prints
        // without brackets.
        if (index < found.Count) return found[index];
        error = "no active " + type.Name + (index > 0 ? "[" + index + "]" : "");
        return null;
    }

    static string Call(MethodInfo[] methods, string[] args, Func<object> holder, ref string error)
    {
        // Overloads are tried in reflection's order; the first whose argument count fits and whose
        // every word converts is invoked.
        foreach (MethodInfo method in methods)
        {
            ParameterInfo[] ps = method.GetParameters();
            // Too many words, or fewer than the required parameters, rule this overload out.
            if (args.Length > ps.Length || args.Length < ps.Count(p => !p.IsOptional)) continue;
            object[] values = new object[ps.Length];
            bool fits = true;
            for (int i = 0; i < ps.Length && fits; i++)
                if (i < args.Length) fits = Convert(args[i], ps[i].ParameterType, out values[i]);
                else values[i] = ps[i].DefaultValue;
            if (!fits) continue;
            // The object is looked up only once an overload fits, and only for an instance method.
            object on = method.IsStatic ? null : holder();
            if (!method.IsStatic && on == null) return error;
            object result;
            try { result = method.Invoke(on, values); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return method.Name + " failed: " + e.InnerException.Message; }
            return method.ReturnType == typeof(void) ? null : method.Name + " = " + Show(result);
        }
        return "no form of " + methods[0].Name + " takes (" + string.Join(", ", args) + ")";
    }

    static bool Convert(string word, Type to, out object value)
    {
        value = null;
        Match target = Target.Match(word);
        Type named = target.Success ? ScriptType(target.Groups[1].Value) : null;
        // A word naming a component script with an active object becomes that object, or its
        // GameObject for a GameObject parameter; such a word never fits a string parameter, as the
        // component is no string.
        if (named != null && typeof(Component).IsAssignableFrom(named))
        {
            Component c = (Component)Find(named, target.Groups[2].Success ? int.Parse(target.Groups[2].Value) : 0, out _);
            value = to == typeof(GameObject) ? (object)c?.gameObject : c;
            return c != null && to.IsInstanceOfType(value);
        }
        try
        {
            // Enum names match case-insensitively, and the invariant culture makes "1.5" parse
            // with a dot whatever the machine's locale; any parse failure rejects the overload.
            if (to.IsEnum) value = Enum.Parse(to, word, true);
            else if (to == typeof(bool)) value = bool.Parse(word);
            else if (to == typeof(string) || to == typeof(object)) value = word;
            else value = System.Convert.ChangeType(word, to, CultureInfo.InvariantCulture);
            return true;
        }
        catch (Exception) { return false; }
    }

    static string Show(object value)
    {
        // Text is a Component, so its case must come first to show its text; Unity's bool
        // conversion reports a destroyed GameObject or Component as destroyed.
        switch (value)
        {
            case null: return "null";
            case Text text: return "\"" + text.text + "\"";
            case GameObject go: return go ? (go.activeInHierarchy ? "active" : "inactive") : "destroyed";
            case Component c: return c ? (c.gameObject.activeInHierarchy ? "active" : "inactive") : "destroyed";
            case string s: return "\"" + s + "\"";
            case ICollection list: return "count " + list.Count;
            case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
            default: return value.ToString();
        }
    }
}
