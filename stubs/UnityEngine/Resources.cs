// Stand-in for Unity's Resources folder and prefabs: a .json file under Resources/ beside the
// built game is a prefab, a .csv or .txt file a TextAsset, a .controller file an animator
// controller; art and sound have no files and load as null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_vPrefabs = new Dictionary<string, Object>();

        private static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string strFile = Path.Combine(Root, path);
            if (systemTypeInstance.IsAssignableFrom(typeof(GameObject)) && File.Exists(strFile + ".json"))
            {
                if (!s_vPrefabs.TryGetValue(path, out Object p))
                {
                    p = Prefab.Build(JsonDocument.Parse(File.ReadAllText(strFile + ".json")).RootElement, null);
                    s_vPrefabs[path] = p;
                }
                return p;
            }
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                string strText = new[] { ".csv", ".txt" }.Select(e => strFile + e).FirstOrDefault(File.Exists);
                if (strText != null)
                {
                    return new TextAsset(File.ReadAllText(strText)) { name = Path.GetFileName(path) };
                }
            }
            if (systemTypeInstance == typeof(RuntimeAnimatorController) && File.Exists(strFile + ".controller"))
            {
                return JsonSerializer.Deserialize<RuntimeAnimatorController>(File.ReadAllText(strFile + ".controller"), JsonUtility.Options(false));
            }
            return null;
        }
    }

    internal static class Prefab
    {
        private static Dictionary<string, Type> s_vTypes;

        internal static GameObject Build(JsonElement e, GameObject pRoot, List<Action> vBindings = null)
        {
            GameObject go = new GameObject(e.GetProperty("name").GetString(), false) { m_bAsset = pRoot == null };
            bool bRoot = pRoot == null;
            pRoot = pRoot ?? go;
            vBindings = vBindings ?? new List<Action>();
            if (e.TryGetProperty("active", out JsonElement a))
            {
                go.m_bActive = a.GetBoolean();
            }
            if (e.TryGetProperty("components", out JsonElement vComponents))
            {
                foreach (JsonElement c in vComponents.EnumerateArray())
                {
                    Component pComponent = Host.CreateComponent(go, FindType(c.GetProperty("type").GetString()));
                    foreach (JsonProperty p in c.EnumerateObject().Where(p => p.Name != "type"))
                    {
                        vBindings.Add(() => SetMember(pComponent, p.Name, p.Value, pRoot));
                    }
                }
            }
            if (e.TryGetProperty("children", out JsonElement vChildren))
            {
                foreach (JsonElement c in vChildren.EnumerateArray())
                {
                    Build(c, pRoot, vBindings).transform.SetParent(go.transform, false);
                }
            }
            if (bRoot)
            {
                vBindings.ForEach(a => a());
            }
            return go;
        }

        private static Type FindType(string strName)
        {
            if (s_vTypes == null)
            {
                s_vTypes = new Dictionary<string, Type>();
                foreach (Type t in AppDomain.CurrentDomain.GetAssemblies().SelectMany(SafeTypes))
                {
                    if (typeof(Component).IsAssignableFrom(t) && !s_vTypes.ContainsKey(t.Name))
                    {
                        s_vTypes[t.Name] = t;
                    }
                }
            }
            return s_vTypes.TryGetValue(strName, out Type type) ? type : throw new ArgumentException("No component type " + strName);
        }

        private static IEnumerable<Type> SafeTypes(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        // A field or property takes a literal value; one whose type is an engine object takes a
        // path from the prefab's root, resolved once the whole prefab is built.
        private static void SetMember(Component c, string strName, JsonElement v, GameObject pRoot)
        {
            if (c is UI.Button pButton && strName == "onClick")
            {
                pButton.onClick.m_strMethod = v.GetString();
                return;
            }
            MemberInfo m = c.GetType().GetMember(strName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).FirstOrDefault()
                ?? throw new ArgumentException(c.GetType().Name + " has no member " + strName);
            Type t = m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;
            object pValue;
            if (typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject))
            {
                pValue = Resources.Load(v.GetString(), t);
            }
            else if (typeof(Object).IsAssignableFrom(t))
            {
                string strPath = v.GetString();
                Transform p = strPath == "" ? pRoot.transform : pRoot.transform.Find(strPath);
                if (p == null)
                {
                    throw new ArgumentException(pRoot.name + " has no object " + strPath);
                }
                pValue = t == typeof(GameObject) ? p.gameObject : (object)p.GetComponent(t);
            }
            else
            {
                pValue = v.Deserialize(t, JsonUtility.Options(false));
            }
            if (m is FieldInfo fi)
            {
                fi.SetValue(c, pValue);
            }
            else
            {
                ((PropertyInfo)m).SetValue(c, pValue);
            }
        }

        internal static Object Clone(Object original)
        {
            GameObject go = original is Component c ? c.gameObject : (GameObject)original;
            Dictionary<Object, Object> vMap = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject pClone = CloneTree(go, vMap);
            pClone.name = go.name + "(Clone)";
            foreach (Component pNew in vMap.Values.OfType<Component>().Where(x => !(x is Transform)))
            {
                for (Type t = pNew.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(pNew);
                        if (v is Object o && vMap.TryGetValue(o, out Object pMapped))
                        {
                            f.SetValue(pNew, pMapped);
                        }
                        else if (v is IList && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                        {
                            // Arrays stay shared between original and clone here, whereas Unity's
                            // Instantiate gives the clone its own copy of each serialized array.
                            f.SetValue(pNew, Activator.CreateInstance(f.FieldType, v));
                        }
                    }
                }
                pNew.OnCloned();
            }
            AddRoot(pClone);
            return vMap[original];
        }

        private static void AddRoot(GameObject go)
        {
            Host.s_vRoots.Add(go);
            Host.AwakeTree(go);
        }

        private static GameObject CloneTree(GameObject go, Dictionary<Object, Object> vMap)
        {
            GameObject pNew = new GameObject(go.name, false) { m_bActive = go.m_bActive, tag = go.tag };
            vMap[go] = pNew;
            vMap[go.transform] = pNew.transform;
            pNew.transform.localPosition = go.transform.localPosition;
            pNew.transform.localScale = go.transform.localScale;
            foreach (Component c in go.m_vComponents.Where(x => !(x is Transform)))
            {
                // MemberwiseClone copies every field, private and non-serialized ones included,
                // whereas Unity's Instantiate copies only serialized fields and leaves the rest at
                // their initial values.
                Component pCopy = (Component)c.CloneRaw();
                pCopy.m_pGameObject = pNew;
                pCopy.m_bDestroyed = false;
                if (pCopy is MonoBehaviour mb)
                {
                    mb.m_bAwoken = false;
                    mb.m_bStarted = false;
                }
                pNew.m_vComponents.Add(pCopy);
                vMap[c] = pCopy;
            }
            foreach (Transform t in go.transform.m_vChildren)
            {
                GameObject pChild = CloneTree(t.gameObject, vMap);
                pChild.transform.m_pParent = pNew.transform;
                pNew.transform.m_vChildren.Add(pChild.transform);
            }
            return pNew;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public static class JsonUtility
    {
        internal static JsonSerializerOptions Options(bool bPretty)
        {
            // These options read and write public properties as well as public fields, and skip
            // private fields marked SerializeField, whereas Unity's JsonUtility handles only
            // serializable fields, including those private ones.
            return new JsonSerializerOptions { IncludeFields = true, WriteIndented = bPretty };
        }

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), Options(prettyPrint));
        }

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, Options(false));
        }
    }
}
