/*
 * Keeps every object in listChildren switched on and off together with this object, following its
 * enable and disable events.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnablePair : MonoBehaviour
{
    public List<GameObject> listChildren = new List<GameObject>();

    void Awake()
    {
        if(gameObject.activeSelf)
            setActiveChildren(true);

        else
            setActiveChildren(false);
    }

    void OnEnable()
    {
        setActiveChildren(true);
    }

    void OnDisable()
    {
        setActiveChildren(false);
    }

    /// <summary>
    /// Any null entry in listChildren would throw here, since entries are not checked.
    /// </summary>
    void setActiveChildren(bool bActive)
    {
        foreach (var item in listChildren)
        {
            item.SetActive(bActive);
        }
    }

}
