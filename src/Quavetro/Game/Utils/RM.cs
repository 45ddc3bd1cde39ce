/*
 * Lazily looks up two shaders by name and caches them; because Shader.Find returns null for an
 * unknown name, a failed lookup is retried on every access.
 */
using Quavetro.Game;
using Engine;
using UnityEngine;

namespace Quavetro.Game.Utils
{
  public static class RM
  {
    static private Shader dungeonBurnShader;
    static public Shader DungeonBurnShader { get { if ( dungeonBurnShader == null ) dungeonBurnShader = Shader.Find( "_Quavetro/BurnSkeletonLit" ); return dungeonBurnShader; } }

    static private Shader burnShader;
    static public Shader BurnShader { get { if ( burnShader == null ) burnShader = Shader.Find( "_Quavetro/Burn" ); return burnShader; } }
  }
}
