// Stands in for the ink runtime's engine: runs the npm package inkjs (dist/ink-full.js) in Jint.
using System;
using System.IO;
using Jint;
using Jint.Native;
using Jint.Runtime.Interop;

namespace Ink.Runtime
{
    internal sealed class InkJs
    {
        // Glue: ink values go out as plain values, floats as {f}, lists as {js, items: [origin, item, value...], origins}.
        const string Glue = @"
var G = {
  out: function (v, f) {
    if (v instanceof inkjs.InkList) { var a = []; v.forEach(function (n, k) { var i = JSON.parse(k); a.push(i.originName, i.itemName, n); }); return { js: v, items: a, origins: G.origins(v) }; }
    return f && typeof v === 'number' ? { f: v } : v;
  },
  origins: function (l) { var r = []; (l.origins || []).map(function (o) { return o.name; }).concat(l.originNames || []).forEach(function (n) { if (n && r.indexOf(n) < 0) r.push(n); }); return r; },
  key: function (o, i) { return JSON.stringify({ originName: o, itemName: i }); },
  list: function (s, a, o) {
    var l = new inkjs.InkList(), d; for (var i = 0; i < a.length; i += 3) l.set(G.key(a[i], a[i + 1]), a[i + 2]);
    l.SetInitialOriginNames(o); l.origins = [];
    o.forEach(function (n) { if (s.listDefinitions && (d = s.listDefinitions.TryListGetDefinition(n, null)).exists) l.origins.push(d.result); });
    return l;
  },
  lset: function (l, o, i, v) { l.set(G.key(o, i), v); },
  ldel: function (l, o, i) { l.delete(G.key(o, i)); },
  addItem: function (s, l, n) { var b = new Set(l.keys()), r = null; l.AddItem(n, s); l.forEach(function (v, k) { if (!b.has(k)) { var i = JSON.parse(k); r = [i.originName, i.itemName, v]; } }); return r; },
  isF: function (s, n) { var v = s.variablesState.GetVariableWithName(n); return !!v && v.valueType === 1; },
  get: function (s, n) { return G.out(s.variablesState.$(n), G.isF(s, n)); },
  set: function (s, n, v, f) {
    var vs = s.variablesState, d = f && vs.TryGetDefaultVariableValue(n);
    if (d) vs.SetGlobal(n, d.constructor.Create(v, 1)); else vs.$(n, v);
  },
  observe: function (s, n, cb) { var f = function (k, v) { cb(k, G.out(v, G.isF(s, k))); }; s.ObserveVariable(n, f); return f; },
  bind: function (s, n, cb, la) { s.BindExternalFunctionGeneral(n, function (a) { return cb(a.map(function (x) { return G.out(x); })); }, la); },
  eval: function (s, n, a) { var r = s.EvaluateFunction(n, a, true); return [G.out(r.returned), r.output]; },
  // counts all visits, as the Unity ink import compiles
  compile: function (src) {
    var c = new inkjs.Compiler(src, new inkjs.CompilerOptions(null, [], true)), st = null;
    try { st = c.Compile(); } catch (e) { if (!c.errors.length) throw e; }
    if (c.errors.length) throw new Error(c.errors.join('\n'));
    return st;
  }
};
// inkjs writes whole floats as ints (2.0 as 2); patch its JSON writer, caught as its first instance is made, to write 2.0
Object.defineProperty(Object.prototype, '_jsonObject', { configurable: true, set: function (v) {
  var w = Object.getPrototypeOf(this), wf = w.WriteFloat, ts = w.toString;
  delete Object.prototype._jsonObject;
  w.WriteFloat = function (f) {
    if (!Number.isInteger(f) || f < 0 || f > 1e15) return wf.call(this, f); // inkjs reads no negative -3.0
    this.StartNewObject(false); this._addToCurrentObject('\u0001' + f + '.0');
  };
  w.toString = function () { return ts.call(this).replace(/""\\u0001(\d+\.0)""/g, '$1'); };
  this._jsonObject = v;
} });";

        // ink-full.js is parsed once per process; each story gets its own engine.
        static readonly Lazy<Prepared<Acornima.Ast.Script>> script =
            new Lazy<Prepared<Acornima.Ast.Script>>(() => Engine.PrepareScript(File.ReadAllText(FindScript()) + "\n" + Glue, "ink-full.js"));

        /// <summary>
        /// Each InkJs runs inkjs inside its own Jint engine, so story values cross into JavaScript
        /// through the glue. The real ink runtime is plain C# and needs neither a script engine nor
        /// an ink-full.js file.
        /// </summary>
        internal readonly Engine engine = new Engine();
        readonly JsValue glue;

        internal InkJs()
        {
            engine.Execute(script.Value);
            glue = engine.GetValue("G");
        }

        static string FindScript()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "ink-full.js");
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); !File.Exists(path) && dir != null; dir = dir.Parent)
                path = Path.Combine(dir.FullName, "stubs", "Ink", "node_modules", "inkjs", "dist", "ink-full.js");
            if (!File.Exists(path)) throw new FileNotFoundException("ink-full.js not found (run npm ci in stubs/Ink)");
            return path;
        }

        internal JsValue Call(string fn, params JsValue[] args) => engine.Invoke(glue.Get(fn), glue, args);

        internal JsValue Invoke(JsValue obj, string method, params JsValue[] args) => engine.Invoke(obj.Get(method), obj, args);

        internal JsValue Fn(Func<JsValue[], JsValue> f) => new ClrFunction(engine, "cs", (self, args) => f(args));

        internal JsValue Array(JsValue[] items) => new JsArray(engine, items);
    }
}
