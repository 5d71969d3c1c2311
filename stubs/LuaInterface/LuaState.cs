// Stand-in for the Lua binding (LuaInterface), over KeraLua: the Lua state and the static entry points (registration, file loading, errors).
using System;
using KeraLua;
using KLua = KeraLua.Lua;

namespace LuaInterface
{
    public class LuaState : IDisposable
    {
        readonly KLua lua;
        readonly ObjectTranslator translator;

        // A Lua 5.4 state with the standard libraries; require and dofile read through LuaStatic.LoadFile.
        public LuaState()
        {
            lua = new KLua(true);
            translator = new ObjectTranslator(lua);
        }

        public IntPtr L
        {
            get { return lua.Handle; }
        }

        internal static byte[] StripBom(byte[] chunk)
        {
            if (chunk.Length >= 3 && chunk[0] == 0xEF && chunk[1] == 0xBB && chunk[2] == 0xBF)
                return chunk.AsSpan(3).ToArray();
            return chunk;
        }

        // Runs a chunk and returns what it returns; a load or run error throws.
        public object[] DoString(byte[] chunk, string chunkName)
        {
            if (chunk == null)
                throw new ArgumentException("no Lua chunk for '" + chunkName + "'");
            if (translator.closed)
                throw new ObjectDisposedException("LuaState");
            int top = lua.GetTop();
            lua.RawGetInteger(LuaRegistry.Index, translator.tracebackRef);
            if (lua.LoadBuffer(StripBom(chunk), chunkName) != LuaStatus.OK || lua.PCall(0, -1, top + 1) != LuaStatus.OK)
            {
                string message = translator.ErrorText(lua, -1);
                lua.SetTop(top);
                throw new Exception(message);
            }
            object[] results = new object[lua.GetTop() - top - 1];
            for (int i = 0; i < results.Length; i++)
                results[i] = translator.ToObject(lua, top + 2 + i);
            lua.SetTop(top);
            return results;
        }

        public LuaFunction GetFunction(string name)
        {
            if (translator.closed)
                return null;
            LuaFunction f = null;
            if (lua.GetGlobal(name) == LuaType.Function)
                f = new LuaFunction(translator, translator.NewRef(lua, -1));
            lua.Pop(1);
            return f;
        }

        // Releases the refs of forgotten LuaTable/LuaFunction handles and runs a GC step.
        public void gc()
        {
            if (translator.closed)
                return;
            translator.ReleaseRefs();
            lua.GarbageCollector(LuaGC.Step, 0);
        }

        public void Close()
        {
            if (translator.closed)
                return;
            lua.Close();
            translator.Close();
        }

        public void Dispose()
        {
            Close();
        }
    }

    public static class LuaStatic
    {
        public static Func<string, byte[]> customerfileLoader;

        // The game's handler (kind, message), kind being its own error enum (so any delegate of that
        // shape is taken). LuaFunction.Call and LuaTable.Get/Set report their Lua errors here with the
        // member CLIENT_INIT_ERROR_STATE_LUA; DoString throws instead.
        public static Delegate customerFailAction;

        public static byte[] LoadFile(string name)
        {
            return customerfileLoader != null ? customerfileLoader(name) : null;
        }

        internal static void Fail(string message)
        {
            UnityEngine.Debug.LogError("Lua error: " + message);
            Delegate handler = customerFailAction;
            if (handler == null)
                return;
            try
            {
                Type kindType = handler.Method.GetParameters()[0].ParameterType;
                object kind;
                if (!kindType.IsEnum || !Enum.TryParse(kindType, "CLIENT_INIT_ERROR_STATE_LUA", out kind))
                    kind = kindType.IsValueType ? Activator.CreateInstance(kindType) : null;
                handler.DynamicInvoke(kind, message);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e.InnerException ?? e);
            }
        }

        // Adds f, under its method name, to the table on top of the stack.
        public static void addMember(IntPtr L, LuaCSFunction f)
        {
            KLua l = LuaDLL.S(L);
            ObjectTranslator.FromState(L).PushFunction(l, f);
            l.SetField(-2, f.Method.Name);
        }

        // A new table stored as the global name and left on top of the stack.
        public static void NewTable(IntPtr L, string name)
        {
            KLua l = LuaDLL.S(L);
            l.NewTable();
            l.PushCopy(-1);
            l.SetGlobal(name);
        }
    }
}
