// Stand-in for EasyExcel's EEDataManager: each sheet is a CSV in Resources/EasyExcel named after its row class.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace EasyExcel
{
    public class EEDataManager
    {
        readonly Dictionary<Type, Dictionary<int, object>> sheets = new Dictionary<Type, Dictionary<int, object>>();

        public EEDataManager(object settings)
        {
        }

        public void Load()
        {
            sheets.Clear();
        }

        // 表头是字段名，第一列是键；没有的键返回 null
        public T Get<T>(int key) where T : class, new()
        {
            if (!sheets.TryGetValue(typeof(T), out Dictionary<int, object> rows))
            {
                sheets[typeof(T)] = rows = new Dictionary<int, object>();
                TextAsset csv = Resources.Load<TextAsset>("EasyExcel/" + typeof(T).Name);
                string[] lines = csv == null ? new string[0] : csv.text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
                foreach (string[] cells in lines.Skip(1).Select(l => l.Split(',')))
                {
                    T row = new T();
                    string[] header = lines[0].Split(',');
                    for (int i = 0; i < header.Length; i++)
                    {
                        var f = typeof(T).GetField(header[i]);
                        f.SetValue(row, Convert.ChangeType(cells[i], f.FieldType, CultureInfo.InvariantCulture));
                    }
                    rows[int.Parse(cells[0])] = row;
                }
            }
            return rows.TryGetValue(key, out object r) ? (T)r : null;
        }
    }
}
