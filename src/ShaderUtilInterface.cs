/*
 * Adds Material extension methods that read and write shader properties by index, reaching a class
 * named ShaderUtil through reflection. The static constructor caches that class's static methods
 * by name, and Call invokes them. The property helpers combine the count, type and name queries
 * with the Material getters and setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class ShaderUtilInterface {

    public static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
    static ShaderUtilInterface() {
        // Picks the first loaded assembly that holds a type named ShaderUtil. If none matches,
        // methods stays empty, so every Call throws KeyNotFoundException.
        Assembly unityEditorAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetTypes().Any(t => t.Name == "ShaderUtil"));
        if (unityEditorAssembly != null) {
            Type shaderUtilType = unityEditorAssembly.GetTypes().FirstOrDefault(t => t.Name == "ShaderUtil");
            foreach (MethodInfo mi in shaderUtilType.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
                // Overloads share a name, so the last one returned by GetMethods replaces the
                // earlier ones.
                methods[mi.Name] = mi;
            }
        }
    }

    public static List<Texture> GetTextures(this Material shader) {
        List<Texture> textures = new List<Texture>();
        int propertyCount = shader.GetPropertyCount();
        for (int i = 0; i < propertyCount; i++) {
            // Type code 4 marks a texture property; a value that is not a Texture is added as
            // null.
            if (shader.GetPropertyType(i) == 4) {
                textures.Add(shader.GetProperty(i) as Texture);
            }
        }
        return textures;
    }

    // Shader
    public static int GetPropertyCount(this Material shader) {
        return Call<int>("GetPropertyCount", shader.shader);
    }
    
    // 0 = color, 1 = vector, 2 = float, 3 on range, 4 on texture
    public static int GetPropertyType(this Material shader, int index) {
        return Call<int>("GetPropertyType", shader.shader, index);
    }

    public static string GetPropertyName(this Material shader, int index) {
        return Call<string>("GetPropertyName", shader.shader, index);
    }

    // Material
    public static void SetProperty(this Material material, int index, object value) {
        // The index is resolved to a name and a type code, then the boxed value is unboxed to
        // match. It must be the exact boxed type, so a boxed double passed for a float property
        // throws InvalidCastException. Unknown codes are ignored.
        string propertyName = GetPropertyName(material, index);
        int propertyType = GetPropertyType(material, index);
        switch (propertyType) {
            case 0:
                material.SetColor(propertyName, (Color)value);
                break;
            case 1:
                material.SetVector(propertyName, (Vector4)value);
                break;
            case 2:
                material.SetFloat(propertyName, (float)value);
                break;
            // Range properties (code 3) are stored as plain floats.
            case 3:
                material.SetFloat(propertyName, (float)value);
                break;
            case 4:
                material.SetTexture(propertyName, (Texture)value);
                break;
        }
    }

    public static object GetProperty(this Material material, int index) {
        string propertyName = GetPropertyName(material, index);
        int propertyType = GetPropertyType(material, index);
        switch (propertyType) {
            case 0:
                return material.GetColor(propertyName);
            case 1:
                return material.GetVector(propertyName);
            case 2:
                return material.GetFloat(propertyName);
            case 3:
                return material.GetFloat(propertyName);
            case 4:
                return material.GetTexture(propertyName);
        }
        // Reached for type codes outside 0 to 4.
        return null;
    }


    public static T Call<T>(string name, params object[] parameters) {
        // Static methods are invoked with a null target, and the result is cast to T, so a
        // mismatched T throws.
        return (T)methods[name].Invoke(null, parameters);
    }
}
