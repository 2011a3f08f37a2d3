/*
 * Gives a class with a public parameterless constructor one lazily created shared instance through
 * Instance.
 */
using UnityEngine;

public class Singleton<T> where T : class, new()
{	
	protected static T s_Instance = null;								// 인스턴스 유지 변수

	public static T Instance
	{
		get 
		{
			if (s_Instance == null) s_Instance = new T();		
			return s_Instance;															// 인스턴스 가져가기
		}
	}
}
