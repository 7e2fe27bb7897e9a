/*
 * Round-trips a small object and a jagged int array through FastJson when the component starts,
 * and logs both the JSON text and the rebuilt values. The private ToString formats the rebuilt
 * array so its nesting can be checked against the input.
 */
using UnityEngine;
using System.Text;

namespace ExampleNS
{
	public class Example : MonoBehaviour
	{
		private class ExampleClass
		{
			public int id;
			public string name;
		}

		void Start ()
		{
			ExampleClass obj0 = new ExampleClass();
			obj0.id = 1234;
			obj0.name = "SampleClass";

			// convert the object to json
			string jsonText = FastJson.Serialize(obj0);
			Debug.Log(jsonText);

			// convert the string to object
			ExampleClass obj = FastJson.Deserialize<ExampleClass>(jsonText);
			Debug.Log("id=" + obj.id + " name=" + obj.name);

			// multi-dimentional arrays
			int[][][] array0 = 
			{
				new int[][] { new int[]{1}, new int[]{2,3} },
				new int[][] { new int[]{4,5,6} },
				null
			};

			// convert to text
			jsonText = FastJson.Serialize(array0);
			Debug.Log(jsonText);

			// parse the data
			int[][][] array = (int[][][])FastJson.Deserialize(jsonText,typeof(int[][][]));

			// convert to text
			Debug.Log(ToString(array));
		}

		/// <summary>
		/// Recurses into each element, so nested arrays print as braces that follow their nesting,
		/// like {{1},{2,3}}. A null element, such as the third entry of array0, prints as null.
		/// </summary>
		private string ToString(object obj)
		{
			if (obj == null) return "null";
			StringBuilder sb = new StringBuilder();
			if (obj.GetType().IsArray)
			{
				System.Array array = (System.Array)obj;
				sb.Append('{');
				for (int i=0; i < array.Length; i++)
				{
					if (i != 0) sb.Append(',');
					sb.Append(ToString(array.GetValue(i)));
				}
				sb.Append('}');
			}
			else
			{
				sb.Append(obj.ToString());
			}
			return sb.ToString();
		}
	}
}
