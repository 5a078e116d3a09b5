/*
 * Holds top-level Elements under one container GameObject that survives scene loads. Each update
 * walks the elements from last to first, disposing and dropping any flagged doDelete and rendering
 * the rest. removeElement and removeElementAt only take elements out of the list; they neither
 * dispose them nor reparent them.
 */
using UnityEngine;

using System.Collections.Generic;

public class ElementManager
{
	private List<Element>	_elements;
	
	private string			_id;
	/// <summary>
	/// Loop counter shared by update and removeElement.
	/// </summary>
	private int				_i;
	private GameObject		_container;
	
	
	public ElementManager( string pId )
	{
		_id = pId;
		
		_container = new GameObject("ElementManager " + _id);
        GameObject.DontDestroyOnLoad(_container);
		
		_elements = new List<Element>();
	}
	
	public void dispose()
	{
        for (int i = 0; i < _elements.Count; i++)
        {
			_elements[i].dispose();
            _elements[i] = null;
        }

		_elements = null;
        GameObject.Destroy(_container);    
	}

	public void update( float dt )
	{
        _i = _elements.Count;
        while( _i-- > 0 )
		{
			_elements[_i].update( dt );

			if ( _elements[_i].doDelete )
			{
				_elements[_i].dispose();
				_elements.RemoveAt( _i );
			}
			else
			{
				_elements[_i].render();
			}
		}
	}
	
	public T addElement<T>( T pElement ) 
		where T : Element
    {
		_elements.Add( pElement );
		pElement.root.transform.parent = _container.transform;
        return pElement;
    }

	public Element removeElement( Element pElement )
	{
		_i = _elements.Count;
		// Scans backwards so that every occurrence, duplicates included, is removed without
		// skipping entries.
		while( _i-- > 0 )
		{
			if ( _elements[_i] == pElement )
			{
				removeElementAt( _i );
			}
		}
		
		return pElement;
    }

	public Element removeElementAt( int pIndex )
    {
        Element entity = _elements[pIndex];
        _elements.RemoveAt(pIndex);
        return entity;
    }

}
