// Plain lighting of the kitchen models: ambient, one diffuse light and specular, times the
// model's texture. Built twice: Lightning, and LightningBumpMap with BUMPMAP defined, which
// also tilts the normal by its normal map. Packed by GlslEffectProcessor (stubs/ContentPipeline).
@vertex
uniform mat4 World;
uniform mat4 View;
uniform mat4 Projection;
uniform mat4 WorldInverseTranspose;
attribute vec4 position0;
attribute vec3 normal0;
attribute vec2 texcoord0;
varying vec3 worldPosition;
varying vec3 worldNormal;
varying vec2 textureCoordinate;

void main()
{
    vec4 world = position0 * World;
    worldPosition = world.xyz;
    worldNormal = (vec4(normal0, 0.0) * WorldInverseTranspose).xyz;
    textureCoordinate = texcoord0;
    gl_Position = world * View * Projection;
}
@pixel
uniform vec3 ViewVector;
uniform float AmbientLightIntensity;
uniform float Shininess;
uniform float Transparancy = 1;
uniform vec4 DiffuseLightPos = 0, 2, -1.21, 1;
uniform vec4 SpecularColor;
uniform vec4 AmbientColor = 1, 1, 1, 1;
uniform vec4 DiffuseColor = 1, 1, 1, 1;
uniform vec4 EmissiveColor;
uniform sampler2D ModelTexture;
#ifdef BUMPMAP
uniform sampler2D NormalMap;
uniform float BumpMapScaling = 1;
uniform float BumpConstant;
#endif
varying vec3 worldPosition;
varying vec3 worldNormal;
varying vec2 textureCoordinate;

void main()
{
    vec3 normal = normalize(worldNormal);
#ifdef BUMPMAP
    vec3 bump = texture2D(NormalMap, textureCoordinate * BumpMapScaling).xyz * 2.0 - 1.0;
    normal = normalize(normal + BumpConstant * vec3(bump.x, 0.0, bump.y));
#endif
    // A w of 1 places a point light, a w of 0 gives a direction.
    vec3 light = normalize(DiffuseLightPos.xyz - DiffuseLightPos.w * worldPosition);
    float diffuse = max(dot(normal, light), 0.0);
    float specular = diffuse > 0.0 ? pow(max(dot(reflect(-light, normal), ViewVector), 0.0), max(Shininess, 1.0)) : 0.0;
    vec4 color = texture2D(ModelTexture, textureCoordinate);
    vec3 lit = color.rgb * DiffuseColor.rgb * (AmbientColor.rgb * AmbientLightIntensity + diffuse)
               + SpecularColor.rgb * specular + EmissiveColor.rgb;
    gl_FragColor = vec4(lit, color.a * Transparancy);
}
