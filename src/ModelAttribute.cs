/*
 * Inspector property attribute that carries a path string set in its constructor.
 */
using UnityEngine;

public class ModelAttribute : PropertyAttribute {

	public readonly string m_Path;
	public readonly string m_TypeStr;

	public ModelAttribute(string Path)
	{
		m_Path = Path;
	}
}
