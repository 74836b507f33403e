/*
 * Declares an empty data-transfer class with no fields or behaviour.
 */
using UnityEngine;

namespace Game.DTO {
    public class DjDto {
    }
}
