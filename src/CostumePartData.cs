/*
 * Pairs a costume key with the body part a piece fills. Values are set in the Inspector or through
 * the constructor and are read-only from code.
 */
using System;
using UnityEngine;

[Serializable]
public struct CostumePartData
{
    [SerializeField] private string m_CostumeKey;
    [SerializeField] private BodyPart m_PartType;

    public string CostumeKey => m_CostumeKey;
    public BodyPart PartType => m_PartType;

    public CostumePartData(string costumeKey, BodyPart partType)
    {
        m_CostumeKey = costumeKey;
        m_PartType = partType;
    }
}
