/*
 * Plain record pairing an elf's name with its type.
 */
using UnityEngine;

public class ElfData
{
    public string name;
    public Elf.Type type;
}
