// Stands in for the ink runtime's Story, StoryState and VariablesState, handing on to an inkjs story.
using System;
using System.Collections.Generic;
using System.Globalization;
using Jint;
using Jint.Native;

namespace Ink.Runtime
{
    public class Story
    {
        public delegate void VariableObserver(string variableName, object newValue);

        internal readonly InkJs js;
        internal readonly JsValue s;
        readonly List<(string name, VariableObserver observer, JsValue fn)> observers = new List<(string, VariableObserver, JsValue)>();

        public Story(string jsonString) : this(new InkJs(), null) { s = js.engine.Construct(js.engine.GetValue("inkjs").Get("Story"), new JsString(jsonString)); }

        internal Story(InkJs js, JsValue s)
        {
            this.js = js;
            this.s = s;
            state = new StoryState(this);
            variablesState = new VariablesState(this);
        }

        public StoryState state { get; }
        public VariablesState variablesState { get; }

        public bool canContinue => Get("canContinue").AsBoolean();
        public List<string> currentTags => Strings(Get("currentTags")) ?? new List<string>();

        public string Continue() => Str(Call("Continue"));

        public void ChoosePathString(string path, bool resetCallstack = true, params object[] arguments) =>
            Call("ChoosePathString", path, resetCallstack, Args(arguments));

        public object EvaluateFunction(string functionName, params object[] arguments) => EvaluateFunction(functionName, out _, arguments);

        public object EvaluateFunction(string functionName, out string textOutput, params object[] arguments)
        {
            var r = js.Call("eval", s, functionName, Args(arguments));
            textOutput = Str(r.Get(1));
            return FromJs(r.Get(0));
        }

        public void BindExternalFunctionGeneral(string funcName, Func<object[], object> func, bool lookaheadSafe = true) =>
            js.Call("bind", s, funcName, js.Fn(a =>
            {
                var args = new List<object>();
                foreach (var v in a[0].AsArray()) args.Add(FromJs(v));
                return ToJs(func(args.ToArray()));
            }), lookaheadSafe);

        public void BindExternalFunction(string funcName, Func<object> func, bool lookaheadSafe = false) =>
            BindExternalFunctionGeneral(funcName, a => func(), lookaheadSafe);
        /// <summary>
        /// Arguments are not counted here: too few throws IndexOutOfRangeException from a[0] or
        /// a[1], and extra ones are ignored, whereas the ink runtime asserts the expected argument
        /// count before calling.
        /// </summary>
        public void BindExternalFunction<T>(string funcName, Func<T, object> func, bool lookaheadSafe = false) =>
            BindExternalFunctionGeneral(funcName, a => func(Coerce<T>(a[0])), lookaheadSafe);
        public void BindExternalFunction<T1, T2>(string funcName, Func<T1, T2, object> func, bool lookaheadSafe = false) =>
            BindExternalFunctionGeneral(funcName, a => func(Coerce<T1>(a[0]), Coerce<T2>(a[1])), lookaheadSafe);

        public void ObserveVariable(string variableName, VariableObserver observer)
        {
            var fn = js.Call("observe", s, variableName, js.Fn(a => { observer(a[0].AsString(), FromJs(a[1])); return JsValue.Undefined; }));
            observers.Add((variableName, observer, fn));
        }

        public void ObserveVariables(IList<string> variableNames, VariableObserver observer)
        {
            foreach (var name in variableNames) ObserveVariable(name, observer);
        }

        /// <summary>
        /// With neither argument given, no entry meets the skip test, so every observer is removed;
        /// the ink runtime removes nothing in that case.
        /// </summary>
        public void RemoveVariableObserver(VariableObserver observer = null, string specificVariableName = null)
        {
            for (int i = observers.Count - 1; i >= 0; i--)
            {
                var o = observers[i];
                if ((observer != null && !o.observer.Equals(observer)) || (specificVariableName != null && o.name != specificVariableName)) continue;
                Call("RemoveVariableObserver", o.fn, o.name);
                observers.RemoveAt(i);
            }
        }

        public void ResetState() => Call("ResetState");
        public string ToJson() => Str(Call("ToJson"));

        internal JsValue Get(string property) => s.Get(property);

        internal JsValue Call(string method, params object[] args)
        {
            var a = new JsValue[args.Length];
            for (int i = 0; i < a.Length; i++) a[i] = ToJs(args[i]);
            return js.Invoke(s, method, a);
        }

        JsValue Args(object[] arguments)
        {
            var a = new JsValue[arguments?.Length ?? 0];
            for (int i = 0; i < a.Length; i++) a[i] = ToJs(arguments[i]);
            return js.Array(a);
        }

        static T Coerce<T>(object v)
        {
            if (v == null || v is T) return (T)v;
            if (typeof(T) == typeof(string)) return (T)(object)v.ToString();
            return (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
        }

        internal static string Str(JsValue v) => v.IsNull() || v.IsUndefined() ? null : v.AsString();

        static List<string> Strings(JsValue v)
        {
            if (v.IsNull() || v.IsUndefined()) return null;
            var list = new List<string>();
            foreach (var t in v.AsArray()) list.Add(Str(t));
            return list;
        }

        internal JsValue ToJs(object v)
        {
            switch (v)
            {
                case null: return JsValue.Null;
                case JsValue j: return j;
                case string str: return new JsString(str);
                case bool b: return b ? JsBoolean.True : JsBoolean.False;
                case int i: return new JsNumber(i);
                case float f: return new JsNumber(double.Parse(f.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
                case InkList l:
                    var items = new List<JsValue>();
                    foreach (var kv in l)
                    {
                        items.Add(kv.Key.originName);
                        items.Add(kv.Key.itemName);
                        items.Add(kv.Value);
                    }
                    var origins = new List<JsValue>();
                    foreach (var n in l.originNames) origins.Add(n);
                    return js.Call("list", s, js.Array(items.ToArray()), js.Array(origins.ToArray()));
                case IConvertible c: return new JsNumber(c.ToDouble(CultureInfo.InvariantCulture));
                default: return JsValue.FromObject(js.engine, v);
            }
        }

        internal object FromJs(JsValue v)
        {
            if (v.IsNull() || v.IsUndefined()) return null;
            if (v.IsBoolean()) return v.AsBoolean();
            if (v.IsString()) return v.AsString();
            if (v.IsNumber())
            {
                var d = v.AsNumber();
                return d == Math.Floor(d) && d >= int.MinValue && d <= int.MaxValue ? (object)(int)d : (float)d;
            }
            var f = v.Get("f");
            if (f.IsNumber()) return (float)f.AsNumber();
            var items = v.Get("items");
            if (items.IsArray()) return InkList.FromJs(this, v.Get("js"), items, v.Get("origins"));
            return v.ToString();
        }
    }

    public class StoryState
    {
        readonly Story story;
        internal StoryState(Story story) { this.story = story; }

        JsValue Call(string method, params JsValue[] args) => story.js.Invoke(story.Get("state"), method, args);

        public string ToJson() => Story.Str(Call("ToJson"));
        public void LoadJson(string json) => Call("LoadJson", json);
        public int VisitCountAtPathString(string pathString) => (int)Call("VisitCountAtPathString", pathString).AsNumber();
    }

    public class VariablesState
    {
        readonly Story story;
        internal VariablesState(Story story) { this.story = story; }

        public object this[string variableName]
        {
            get => story.FromJs(story.js.Call("get", story.s, variableName));
            set => story.js.Call("set", story.s, variableName, story.ToJs(value), value is float || value is double);
        }
    }
}
