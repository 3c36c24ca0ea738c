/*
 * Gives each type argument T one lazily created shared instance. On first access a lock and a
 * second null check ensure that concurrent first reads create only one instance.
 */
using System;

public class TemplateSingleton<T> where T : class, new()
{
	private static T m_inst;

	public static T Instance
	{
		get
		{
			if (TemplateSingleton<T>.m_inst == null)
			{
				object lockObject = TemplateSingleton<T>.locker;
				lock (lockObject)
				{
					if (TemplateSingleton<T>.m_inst == null)
					{
						TemplateSingleton<T>.m_inst = Activator.CreateInstance<T>();
					}
				}
			}
			return TemplateSingleton<T>.m_inst;
		}
	}

	protected TemplateSingleton()
	{
	}

	private static readonly object locker = new object();
}
