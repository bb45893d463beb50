/*
 * Holds a practice field's type and distance. Width and angle come from the type alone, and ==
 * compares the type exactly and the distance approximately.
 */
using System.Runtime.CompilerServices;

public struct FairwaysSettings
{
   public PracticeAreaFieldType FieldType;
   public float Distance;

   /// <summary>
   /// Easy types are 65 wide, Med 40 and Hard 20, and any other type falls back to 65.
   /// </summary>
   public float Width
   {
      get
      {
         switch (FieldType)
         {
            case PracticeAreaFieldType.Easy1:
            case PracticeAreaFieldType.Easy2:
            case PracticeAreaFieldType.Easy3:
               return 65f;
            case PracticeAreaFieldType.Med1:
            case PracticeAreaFieldType.Med2:
            case PracticeAreaFieldType.Med3:
               return 40f;
            case PracticeAreaFieldType.Hard1:
            case PracticeAreaFieldType.Hard2:
            case PracticeAreaFieldType.Hard3:
               return 20f;
            default:
               return 65f;
         }
      }
   }

   /// <summary>
   /// Variant 1 of every difficulty tilts -30, variant 3 tilts 30, and all others stay at 0.
   /// </summary>
   public static float GetAngle(PracticeAreaFieldType field)
   {
      switch (field)
      {
         case PracticeAreaFieldType.Easy1:
         case PracticeAreaFieldType.Med1:
         case PracticeAreaFieldType.Hard1:
            return -30f;
         case PracticeAreaFieldType.Easy3:
         case PracticeAreaFieldType.Med3:
         case PracticeAreaFieldType.Hard3:
            return 30f;
         default:
            return 0f;
      }
   }

   public float Angle
   {
      get { return GetAngle(FieldType); }
   }

   /// <summary>
   /// Distances count as equal within the tolerance NearEquals applies for its argument 4, so tiny
   /// float differences don't make two settings unequal.
   /// </summary>
   public static bool operator ==(FairwaysSettings left, FairwaysSettings right)
   {
      return left.FieldType == right.FieldType && ExtensionsMethods.NearEquals(left.Distance, right.Distance, 4);
   }

   public static bool operator !=(FairwaysSettings left, FairwaysSettings right)
   {
      return !(left == right);
   }
}
