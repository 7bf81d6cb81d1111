// Part of the TriLib 2 stand-in: a simple Wavefront OBJ reader (v, f with polygons fanned into triangles, g/o, usemtl).
// It lives in TriLibCore.Extensions, a namespace the project imports (ParameterEditorTabs.cs) without using any of its types.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace TriLibCore.Extensions
{
    /// <summary>
    /// Builds one vertex list and triangle list per g/o name from v and f lines alone; texture
    /// coordinates, normals, smoothing groups and material libraries are skipped, whereas TriLib's
    /// OBJ import reads them.
    /// </summary>
    static class ObjReader
    {
        internal class Group
        {
            public string Name;
            public string Material;
            public List<Vector3> Vertices = new List<Vector3>();
            public List<int> Triangles = new List<int>();
            public Dictionary<int, int> Local = new Dictionary<int, int>();
        }

        // One group per g/o name (faces before any g/o go to "default"); OBJ's right-handed X is mirrored as Unity importers do.
        internal static List<Group> Read(string path)
        {
            List<Vector3> positions = new List<Vector3>();
            Dictionary<string, Group> byName = new Dictionary<string, Group>();
            List<Group> groups = new List<Group>();
            string groupName = "default";
            string materialName = "Default";
            foreach (string raw in File.ReadLines(path))
            {
                string[] parts = raw.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0) continue;
                switch (parts[0])
                {
                    case "v":
                        positions.Add(new Vector3(-Number(parts[1]), Number(parts[2]), Number(parts[3])));
                        break;
                    case "g":
                    case "o":
                        groupName = parts.Length > 1 ? string.Join(" ", parts, 1, parts.Length - 1) : "default";
                        break;
                    case "usemtl":
                        materialName = parts.Length > 1 ? parts[1] : "Default";
                        break;
                    case "f":
                        if (!byName.TryGetValue(groupName, out Group group))
                        {
                            groups.Add(byName[groupName] = group = new Group { Name = groupName, Material = materialName });
                        }
                        int[] corners = new int[parts.Length - 1];
                        for (int i = 1; i < parts.Length; i++)
                        {
                            int index = int.Parse(parts[i].Split('/')[0], CultureInfo.InvariantCulture);
                            index = index < 0 ? positions.Count + index : index - 1;
                            if (!group.Local.TryGetValue(index, out int local))
                            {
                                group.Local[index] = local = group.Vertices.Count;
                                group.Vertices.Add(positions[index]);
                            }
                            corners[i - 1] = local;
                        }
                        for (int i = 1; i + 1 < corners.Length; i++)
                        {
                            group.Triangles.Add(corners[0]);
                            group.Triangles.Add(corners[i + 1]);
                            group.Triangles.Add(corners[i]);
                        }
                        break;
                }
            }
            return groups;
        }

        static float Number(string text) => float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
    }
}
